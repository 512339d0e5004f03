/*
 * What a route leads to: an emergency site, a hospital or the depot, or a fuel station. Assets
 * that are no destination keep IWNone.
 */
public enum IWDestinationType
{
	IWNone = 0,
	IWDestination1 = 1,	// emergency site
	IWDestination3 = 3,	// hospital, depot
	IWDestination4 = 4	// fuel station
}
