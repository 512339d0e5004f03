/*
 * How hard an emergency is; the numbers match the patients' categories 1 to 3 in the patient table.
 */
public enum EmergencyCategory
{
	eSimple = 1,
	eNormal = 2,
	eDifficult = 3
}
