/*
 * Cycles one material slot of the lights renderer through Mats, stepping once every CycleTime
 * seconds.
 */
using UnityEngine;

public class IWXmasTree : IWAsset
{
    public Renderer LightsRenderer;
    public Material[] Mats;
    public int MaterialSlot;
    int _midx;
    float _changeTime;
    public float CycleTime = 1f;

    public void Start()
    {
        _changeTime = Time.time + CycleTime;
    }

    public void Update()
    {
        if (Time.time > _changeTime)
        {
            _changeTime = Time.time + CycleTime;
            _midx++;
            // With three materials the index runs 1, 2, 0, 1, so the first step shows Mats[1].
            _midx = _midx % Mats.Length;
            Material[] mm = LightsRenderer.sharedMaterials;
            mm[MaterialSlot] = Mats[_midx];
            LightsRenderer.sharedMaterials = mm;
        }
    }
}
