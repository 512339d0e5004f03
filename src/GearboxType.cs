/*
 * The gearbox the player chose, saved and handed to VehicleInputManager.Initialize as an int.
 * 2 (manual) and 3 (manual with shifter) come as ints from the gearbox toggles' tags.
 */
public enum GearboxType
{
	eNone = 0,
	eAutomatic = 1
}
