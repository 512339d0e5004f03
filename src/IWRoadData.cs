/*
 * A road at one side of a cell: the side, and the traffic waypoint where it comes in or goes out.
 */
[System.Serializable]
public class IWRoadData
{
	public IWDirection direction;
	public TrafficWaypoint waypoint;
}
