/*
 * Stores a gearbox's gear ratios, final drive and shift time (0.7 by default) as an asset made
 * from Unity's Create menu; the gears are serialized but hidden from the inspector.
 */
using UnityEngine;

[CreateAssetMenu]
public class GearboxData : ScriptableObject
{
    public string Name;

    [SerializeField, HideInInspector]
    public float[] Gears;
    
    public float FinalDrive;

    public float ShiftTime = 0.7f;

    public GearboxData()
    {
    }
}
