/*
 * Marks the player's vehicle in the world. IWManager keeps Cell (the cell under the vehicle) and
 * Waypoint (the road waypoint by which it came into that cell, null when no road comes in on that
 * side) up to date.
 */
using UnityEngine;

public class IWPlayer : MonoBehaviour
{
	public IWCell Cell;
	public TrafficWaypoint Waypoint;

	private Transform _transf;

	private static IWPlayer _instance;

	public static IWPlayer Instance
	{
		get { return _instance; }
	}

	public Transform Transf
	{
		get
		{
			if (_transf == null)
			{
				_transf = transform;
			}
			return _transf;
		}
	}

	void Awake()
	{
		_instance = this;
	}
}
