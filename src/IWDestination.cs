/*
 * The end of a route: the asset of the route's kind in the target cell, or null when the cell has
 * none.
 */
public class IWDestination
{
	public IWAsset Asset;
}
