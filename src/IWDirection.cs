/*
 * The four sides of a world cell, as bits so that sides combine into a mask. The names are saved
 * in spawn strings ("0_2 IWNorth") and the numbers are the access sides of the patient table.
 */
[System.Flags]
public enum IWDirection
{
	IWNorth = 1,
	IWSouth = 2,
	IWWest = 4,
	IWEast = 8
}
