/*
 * Holds two integer lists, Vehicles and Items, set on the component.
 */
using UnityEngine;

public class IAPData : MonoBehaviour
{
    public int[] Vehicles;
    public int[] Items;

    public IAPData()
    {
    }
}
