// Stand-in for UnityCar's FuelTank (vehicle-physics asset, with this game's FuelConsumed): the fuel in the tank in
// litres, never more than the tank holds nor less than none. Drivetrain draws from it as the vehicle drives and
// adds what it drew to FuelConsumed (litres used since the game last set it to 0).
using UnityEngine;

public class FuelTank : MonoBehaviour
{
	public float tankCapacity = 50f;
	public float FuelConsumed;

	[SerializeField] float _currentFuel = 50f;

	public float currentFuel
	{
		get { return _currentFuel; }
		set { _currentFuel = Mathf.Clamp(value, 0f, tankCapacity); }
	}
}
