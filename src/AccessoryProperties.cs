/*
 * Holds an accessory's shop data on a scene object and maps its ownership onto the local player's
 * item list, which is fetched on first use of Owned.
 */
using UnityEngine;

public class AccessoryProperties : MonoBehaviour
{
	public int				ID = -1;
	public AccessoryType	Type;
	public string			Name;
	public string			IAPId;
	public int				Price;

	LocalPlayer				_local;

	public int UnlockValue
	{
		get	{ return (0); }
	}

	public bool Owned
	{
		get {
			if (_local == null)
				_local = LocalPlayer.Instance ();
			// ID 0 always counts as owned, without asking the player record.
			return ((ID == 0) || (_local.IsItem (ID)));
		}
		set {
			if (_local == null)
				_local = LocalPlayer.Instance ();
			// Only positive IDs add to or remove from the item list.
			if (ID > 0) {
				if (value)
					_local.AddItem (ID);
				else
					_local.RemoveItem (ID);
			}
		}
	}

	public void Show (bool show)
	{
		gameObject.SetActive (show);
	}
}
