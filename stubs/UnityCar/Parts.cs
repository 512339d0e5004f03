// Stand-in for UnityCar's CarDynamics, SoundController and SteeringWheel (vehicle-physics asset): components the
// game only switches on and off or hands a reference to. SoundController.alarm is the game's AlarmBeacons in the
// patched asset; this assembly cannot name the game's types, so it holds it as a MonoBehaviour and reads its
// IsActive by name: the siren sounds while the beacons are on.
using UnityEngine;

public class CarDynamics : MonoBehaviour
{
}

public class SoundController : MonoBehaviour
{
	public MonoBehaviour alarm;
	public AudioSource siren;

	void Update()
	{
		bool on = alarm != null && ((dynamic)alarm).IsActive;
		if (siren == null || on == siren.isPlaying)
			return;
		if (on)
		{
			siren.loop = true;
			siren.Play();
		}
		else
			siren.Stop();
	}
}

public class SteeringWheel : MonoBehaviour
{
	public CarController carController;
}
