/*
 * Holds one upgrade's store data and what it changes on the vehicle: engine torque and fuel use
 * added, gearbox replaced, litres added to the tank. Ownership is kept in the local player's item
 * list, keyed by ID.
 */
using UnityEngine;

public class UpgradeProperties : MonoBehaviour
{
	public string Name;
	public string IAPId;
	public int Price;
	public string SpriteName;
	public UpgradeProperties DependsOn;
	public EngineData Engine;
	public GearboxData Gearbox;
	public float FuelTank;
	public int ID = -1;

	LocalPlayer _local;

	public int UnlockValue
	{
		get
		{
			return 0;
		}
	}

	public bool Owned
	{
		get
		{
			if (_local == null)
				_local = LocalPlayer.Instance();
			// ID 0 always counts as owned; the setter ignores IDs 0 and below, including the default -1.
			return ID == 0 || _local.IsItem(ID);
		}
		set
		{
			if (_local == null)
				_local = LocalPlayer.Instance();
			if (ID > 0)
			{
				if (value)
					_local.AddItem(ID);
				else
					_local.RemoveItem(ID);
			}
		}
	}
}
