/// <summary>
/// Plain data holder for steering, gear, motor and brake inputs and their limits.
/// </summary>
public class CarControlStub
{
	public float steerInput;
	public int gearInput;
	public float motorInput;
	public float brakeInput;
	public float brakeMax;
	public float steerMax;
}
