/*
 * Exposes an engine item's ownership through the local player's item list, which is looked up
 * lazily and cached on first use.
 */
using UnityEngine;

public class EngineProperties : MonoBehaviour
{
    public int ID = -1;

    public int Price;

    public int UnlockValue
    {
        get
        {
            return 0;
        }
    }

    private LocalPlayer _local;

    public bool Owned
    {
        get
        {
            if (_local == null)
            {
                _local = LocalPlayer.Instance();
            }

            // ID 0 always counts as owned, and the setter ignores IDs of 0 or below, so that item
            // is never added or removed.
            return ID == 0 || _local.IsItem(ID);
        }
        set
        {
            if (_local == null)
            {
                _local = LocalPlayer.Instance();
            }

            if (ID > 0)
            {
                if (value)
                {
                    _local.AddItem(ID);
                }
                else
                {
                    _local.RemoveItem(ID);
                }
            }
        }
    }
}
