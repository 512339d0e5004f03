/*
 * Graphics quality. 0, which a new player has, is neither value and counts like eHigh.
 */
public enum Quality
{
	eLow = 1,
	eHigh = 2
}
