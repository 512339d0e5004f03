/*
 * Tells the game manager when the first player vehicle enters the hydrant's trigger and when the
 * last one leaves.
 */
using UnityEngine;

public class IWWaterHydrant : IWAsset 
{
    int _counter = 0;

    void OnTriggerEnter(Collider other)
    {
        VehicleInputManager vim = other.attachedRigidbody.GetComponent<VehicleInputManager>();
        if (vim)
        {
            if (_counter == 0)
            {
                (GameManager.Instance() as IWGameManager).OnWaterHydrant(true);
            }
            _counter++;
        }
    }

    void OnTriggerExit(Collider other)
    {
        VehicleInputManager vim = other.attachedRigidbody.GetComponent<VehicleInputManager>();
        if (vim)
        {
            _counter--;
            if (_counter == 0)
            {
                (GameManager.Instance() as IWGameManager).OnWaterHydrant(false);
            }
        }
    }

    void OnDisable()
    {
        // Counting starts again from zero once the object is re-enabled.
        _counter = 0;
    }
}
