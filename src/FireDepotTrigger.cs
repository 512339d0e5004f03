/*
 * Calls EnterDepot(true) or EnterDepot(false) on the current IWGameManager when an
 * IWTrigger-tagged collider enters or leaves this trigger. It does nothing for other manager
 * types.
 */
using UnityEngine;

public class FireDepotTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "IWTrigger")
        {
            return;
        }

        var iwg = GameManager.Instance() as IWGameManager;

        if (iwg)
        {
            iwg.EnterDepot(true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag != "IWTrigger")
        {
            return;
        }

        var iwg = GameManager.Instance() as IWGameManager;

        if (iwg)
        {
            iwg.EnterDepot(false);
        }
    }
}
