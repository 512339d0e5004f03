/*
 * Cycles a group of TrafficSets so that one set at a time has green lights and waypoints that let
 * cars pass, while every other set shows red with its waypoints set to Stop. OnEnable applies the
 * current set and starts TrafficCycle. After each CycleTime the cycle blinks the active green,
 * shows yellow, advances to the next set, and shows red plus yellow there before applying it.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class TrafficSet {
    public TrafficLight[] Lights;
    public TrafficWaypoint[] Waypoints;
}

public class TrafficManager : MonoBehaviour
{
    public TrafficSet[] Sets;
    public float CycleTime = 10f;

    private int _activeIdx = 0;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Waypoints of the active set get Stop false and green lights; all others get Stop true and
    /// red lights. An index past the array end changes nothing.
    /// </summary>
    void SetActiveSet()
    {
        if (Sets == null) {
            return;
        }

        if (_activeIdx >= Sets.Length)
        {
            return;
        }

        for (int i = 0; i < Sets.Length; i++) {
            TrafficSet set = Sets[i];
            foreach (TrafficWaypoint tw in set.Waypoints)
            {
                tw.Stop = i == _activeIdx ? false : true;
            }


            foreach (TrafficLight trafficLight in set.Lights)
            {
                if (i == _activeIdx)
                {
                    trafficLight.SetGreen();
                }
                else
                {
                    trafficLight.SetRed();
                }
            }
        }
    }

    /// <summary>
    /// Waypoint Stop flags change only in SetActiveSet, so cars of the old set can still pass
    /// during the blinking and yellow phases.
    /// </summary>
    private IEnumerator TrafficCycle()
    {
        while (true) {
            yield return new WaitForSeconds(CycleTime);

            // Five steps 0.3 s apart: even steps turn green off and odd steps turn it on, ending
            // off.
            for (int i = 0; i < 5; i ++) {
                BlinkGreen(i % 2 == 0);
                yield return new WaitForSeconds(0.3f);
            }
            SetLights(false, true, false);
            yield return new WaitForSeconds(0.5f);
            _activeIdx++;
            _activeIdx = _activeIdx % Sets.Length;
            SetLights(true, true, false);
            yield return new WaitForSeconds(0.5f);
            SetActiveSet();

        }

    }

    private void BlinkGreen(bool off)
    {
        TrafficSet set = Sets[_activeIdx];
        foreach (TrafficLight trafficLight in set.Lights)
        {
            trafficLight.SetLights(false, false, !off);
        }
    }

    private void SetLights(bool red, bool yellow, bool green)
    {
        TrafficSet set = Sets[_activeIdx];
        foreach (TrafficLight trafficLight in set.Lights)
        {
            trafficLight.SetLights(red, yellow, green);
        }
    }

    private void OnEnable()
    {
        SetActiveSet();
        // Stopping running coroutines first keeps a re-enable from running two cycles at once.
        StopAllCoroutines();
        StartCoroutine(TrafficCycle());

    }
}
