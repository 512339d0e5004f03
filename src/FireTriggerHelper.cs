/*
 * Makes the parent IWFire current and shows the fire button while an IWTrigger-tagged collider is
 * inside this trigger, and clears both on exit. The fire and the game manager are looked up lazily
 * and cached.
 */
using UnityEngine;

public class FireTriggerHelper : MonoBehaviour
{
    private IWFire _fire;
    private IWGameManager _iwg;

    void Awake()
    {

    }

    IWGameManager IWG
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

    IWFire Fire
    {
        get
        {
            if (_fire == null)
            {
                _fire = GetComponentInParent<IWFire>();
            }

            return _fire;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag != "IWTrigger")
        {
            return;
        }

        // A fire whose ActiveLod is null is ignored on both enter and exit, leaving current and
        // the button untouched.
        if (Fire.ActiveLod == null)
        {
            return;
        }

        IWFire.current = Fire;
        IWG.ShowFireButton(true);
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag != "IWTrigger")
        {
            return;
        }

        if (Fire.ActiveLod == null)
        {
            return;
        }

        // Clears current whichever fire set it.
        IWFire.current = null;
        IWG.ShowFireButton(false);
    }
}
