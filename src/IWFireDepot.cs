/*
 * Represents the fire station as a placeable asset with no behaviour beyond IWAsset.
 */
using UnityEngine;

public class IWFireDepot : IWAsset
{
    public IWFireDepot()
    {
    }
}
