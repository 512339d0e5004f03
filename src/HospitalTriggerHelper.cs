/*
 * Treats an IWTrigger collider entering this zone as a delivered patient. On entry it reports
 * completion to the game manager, shows the hospital button and hides the hospital's particle
 * effect, and on exit it reverses the button and the effect. Both the manager and the hospital are
 * looked up once and cached.
 */
using UnityEngine;

public class HospitalTriggerHelper : MonoBehaviour
{

    private IWGameManager _iwg;
    private IWHospital _hospital;

    public HospitalTriggerHelper()
    {
    }

    private IWGameManager IWG
    {
        get
        {
            if (_iwg == null)
            {
                _iwg = GameManager.Instance() as IWGameManager;
            }
            return _iwg;
        }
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

        IWG.OnPatientCompleted();
        IWG.ShowHospitalButton(true);
        Hospital.ShowParticle(false);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag != "IWTrigger")
            return;

        Hospital.ShowParticle(true);

        IWG.ShowHospitalButton(false);
    }
}
