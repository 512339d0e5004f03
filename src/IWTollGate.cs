/*
 * Runs a toll gate or ferry barrier that counts vehicles inside its trigger. The first player
 * vehicle to enter opens a free gate directly or asks the game manager to charge, and the last one
 * leaving withdraws that request. Traffic cars open the gate on first entry and close it when the
 * last leaves. Disabling resets both counts and the barrier.
 */
using UnityEngine;

using Convert = System.Convert;
using IList = System.Collections.IList;

public class IWTollGate : IWAsset 
{
    public bool Ferry = false;
    public bool Active = true;
    /// <summary>
    /// Prices at or below 0.01 count as free.
    /// </summary>
    public float PriceInAdValue = 0.1f;

    public Transform Gate;
    public Collider GateCollider;

    TweenRotation _tw;
    /// <summary>
    /// Only the step from 0 to 1 and back to 0 acts, so overlapping vehicles or extra colliders do
    /// not reopen or close the gate.
    /// </summary>
    int _counter = 0;
    int _npccounter = 0;

    protected void Start()
    {
        _tw = Gate.GetComponent<TweenRotation>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (!Active) { return; }

        VehicleInputManager vim = other.attachedRigidbody.GetComponent<VehicleInputManager>();
        if (vim)
        {
            if (_counter == 0)
            {
                if (PriceInAdValue <= 0.01f)
                {
                    Open();
                }
                else
                {
                    (GameManager.Instance() as CarGameManager).OnTollGate(true, this);
                }
            }
            _counter++;
        }
        else
        {
            SimpleTraffic st = other.attachedRigidbody.GetComponent<SimpleTraffic>();
            if (st)
            {
                if (_npccounter == 0)
                {
                    Open();
                }
                _npccounter++;
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!Active) { return; }

        VehicleInputManager vim = other.attachedRigidbody.GetComponent<VehicleInputManager>();
        if (vim)
        {
            _counter--;
            // A free gate opened for the player is not closed here; it closes when traffic leaves
            // or on disable.
            if (_counter == 0 && PriceInAdValue > 0.01f)
            {
                (GameManager.Instance() as CarGameManager).OnTollGate(false, this);
            }
        }
        else
        {
            SimpleTraffic st = other.attachedRigidbody.GetComponent<SimpleTraffic>();
            if (st)
            {
                _npccounter--;
                if (_npccounter == 0)
                {
                    Close();
                }
            }
        }
    }

    public void Open()
    {
        // The collider is off while the barrier swings open and comes back on as soon as closing
        // starts.
        GateCollider.enabled = false;
        _tw.enabled = true;
        _tw.PlayForward();
    }

    public void Close()
    {
        GateCollider.enabled = true;
        _tw.enabled = true;
        _tw.PlayReverse();
    }

    void OnDisable()
    {
        _counter = 0;
        _npccounter = 0;

        if (_tw)
        {
            _tw.ResetToBeginning();
            _tw.enabled = false;
        }

        // Snaps the barrier shut so a re-enabled gate starts closed and blocking.
        Gate.localRotation = Quaternion.identity;
        GateCollider.enabled = true;
    }

    public override object SerializeCustom()
    {
        return new System.Collections.Generic.List<object> { Ferry, PriceInAdValue, Active };
    }

    public override void DeSerializeCustom(object custom)
    {
        IList customParams = custom as IList;
        // All three entries are needed; otherwise every field returns to the default of priced,
        // active and not a ferry.
        if (customParams != null && customParams.Count > 2)
        {
            Ferry = Convert.ToBoolean(customParams[0]);
            PriceInAdValue =(float)Convert.ToDouble(customParams[1]);
            Active = Convert.ToBoolean(customParams[2]);
        }
        else
        {
            PriceInAdValue = 0.1f;
            Active = true;
            Ferry = false;
        }
    }
}
