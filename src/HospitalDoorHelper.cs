/*
 * Opens the parent hospital's door when a collider tagged IWTrigger enters this trigger and closes
 * it when one leaves, finding the hospital once on first use.
 */
using UnityEngine;

public class HospitalDoorHelper : MonoBehaviour
{
    private IWHospital _hospital;

    public HospitalDoorHelper()
    {
    }

    private IWHospital Hospital
    {
        get
        {
            if (_hospital == null)
            {
                _hospital = GetComponentInParent<IWHospital>();
            }
            return _hospital;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "IWTrigger")
            return;

        Hospital.OpenDoor();
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag != "IWTrigger")
            return;
        Hospital.CloseDoor();
    }
}
