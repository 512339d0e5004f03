/*
 * The five accessory slots of a vehicle, in slot order.
 */
public enum AccessoryType
{
	eBeacons,
	eBullbar,
	eExhaust,
	eMisc,
	eSunshade
}
