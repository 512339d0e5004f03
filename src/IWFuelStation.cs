/*
 * Counts vehicle colliders inside the trigger, so the car game manager is told true only on the
 * first entry and false only when the count returns to zero.
 */
using UnityEngine;

public class IWFuelStation : IWAsset
{
	private int _counter;

	void OnTriggerEnter(Collider other)
	{
		VehicleInputManager carMgr = other.attachedRigidbody.GetComponent<VehicleInputManager>();
		if (carMgr)
		{
			if (_counter == 0)
			{
				(GameManager.Instance() as CarGameManager).OnFuelStation(true);
			}
			_counter++;
		}
	}

	void OnTriggerExit(Collider other)
	{
		VehicleInputManager carMgr = other.attachedRigidbody.GetComponent<VehicleInputManager>();
		if (carMgr)
		{
			_counter--;
			if (_counter == 0)
			{
				(GameManager.Instance() as CarGameManager).OnFuelStation(false);
			}
		}
	}

	/// <summary>
	/// Clears the count so a re-enabled station starts from empty.
	/// </summary>
	void OnDisable()
	{
		_counter = 0;
	}
}
