/*
 * Engine asset holding a name, fuel use and a torque curve, from which it derives torque at any
 * rpm and the peak power and peak torque. Lookups assume the curve points are sorted by ascending
 * rpm.
 */
using UnityEngine;

[CreateAssetMenu]
public class EngineData : ScriptableObject
{
    public string Name;
    public float FuelConsumption;

    [SerializeField, HideInInspector]
    public TorqueCurveData[] TorqueCurve;

    /// <summary>
    /// Stops at the first point whose rpm is at or above the input, steps i back one, then
    /// interpolates between those two points. For example, (2000, 250) and (3000, 300) at 2500 rpm
    /// give 275.
    /// </summary>
    public int GetTorqueAtRpm(int rpm)
    {
        if (TorqueCurve == null || TorqueCurve.Length == 0)
        {
            return 0;
        }

        int i;
        int next = -1;

        for (i = 0; i < TorqueCurve.Length; i++)
        {
            if (rpm <= TorqueCurve[i].rpm)
            {
                next = i;
                i--;
                break;
            }
        }

        // Below the first point, torque ramps up from zero at 0 rpm, so a first point of (1000,
        // 200) gives 100 at 500 rpm.
        if (next == 0)
        {
            return Mathf.RoundToInt(Mathf.Lerp(0.0f, TorqueCurve[0].torque, 1.0f - ((float)TorqueCurve[0].rpm - rpm) / TorqueCurve[0].rpm));
        }
        else if (next == -1)
        {
            // Past the last point, torque falls to zero at 10000 rpm. Lerp clamps its factor, so
            // any higher rpm gives 0.
            return Mathf.RoundToInt(Mathf.Lerp(0.0f, TorqueCurve[TorqueCurve.Length - 1].torque, (10000.0f - rpm) / (10000.0f - TorqueCurve[TorqueCurve.Length - 1].rpm)));
        }
        else
        {
            return Mathf.RoundToInt(Mathf.Lerp(TorqueCurve[i].torque, TorqueCurve[next].torque, ((float)TorqueCurve[i].rpm - rpm) / ((float)TorqueCurve[i].rpm - TorqueCurve[next].rpm)));
        }
    }

    /// <summary>
    /// Checks the stored points only. Torque times rpm over 9548.8 gives kilowatts, rounded, and
    /// 1.359 turns the peak into metric horsepower: 300 at 4000 rpm gives 126, then 171.
    /// </summary>
    static public void GetMaxPower(TorqueCurveData[] data, out int max, out int rpm)
    {
        max = 0;
        rpm = 0;

        foreach (var td in data)
        {
            var p = Mathf.RoundToInt(td.torque * td.rpm / 9548.8f);

            if (p > max)
            {
                max = p;
                rpm = td.rpm;
            }
        }

        max = Mathf.RoundToInt(max * 1.359f);
    }

    static public void GetMaxTorque(TorqueCurveData[] data, out int max, out int rpm)
    {
        max = 0;
        rpm = 0;

        foreach (var td in data)
        {
            var p = td.torque;

            if (p > max)
            {
                max = p;
                rpm = td.rpm;
            }
        }
    }
};
