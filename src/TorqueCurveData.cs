/*
 * One point of an engine's torque curve: the torque in Nm at an rpm.
 */
[System.Serializable]
public class TorqueCurveData
{
	public int rpm;
	public int torque;
}
