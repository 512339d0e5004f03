/*
 * Tells the game manager when vehicles enter and leave the car wash by counting IWTrigger
 * colliders that belong to a vehicle. OnCarwash(true) is sent on the first entry, and
 * OnCarwash(false) only when the count returns to zero, so a vehicle with two such colliders
 * reports once each way. Enabling the component resets the count.
 */
using UnityEngine;

public class IWCarWash : IWAsset
{
    private int _count;
    private IWGameManager _iwgm;

    public IWCarWash()
    {
    }

    public IWGameManager IWGM
    {
        get
        {
            if (_iwgm == null)
            {
                _iwgm = GameManager.Instance() as IWGameManager;
            }
            return _iwgm;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "IWTrigger" )
            return;

        VehicleInputManager v = other.GetComponentInParent<VehicleInputManager>();
        if (v != null)
        {
            if (_count == 0)
                IWGM.OnCarwash(true);
            _count++;
        }

    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag != "IWTrigger")
            return;

        VehicleInputManager v = other.GetComponentInParent<VehicleInputManager>();
        if (v != null)
        {
            _count--;
            if (_count == 0)
                IWGM.OnCarwash(false);
        }

    }

    void OnEnable()
    {
        _count = 0; 
    }
}
