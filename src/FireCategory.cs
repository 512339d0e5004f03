/*
 * How hard a fire is.
 */
public enum FireCategory
{
	eNormal
}
