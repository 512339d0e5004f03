/*
 * On each enable, turns every child Light on at night and off by day, when IWClimate exists.
 */
using UnityEngine;

public class IWStreetLight : IWAsset
{
    void OnEnable()
    {
        if (IWClimate.Instance)
        {
            Light[] lights = GetComponentsInChildren<Light>();
            foreach (Light l in lights)
            {
                l.enabled = IWClimate.Instance.Night;
            }
        }
    }
}
