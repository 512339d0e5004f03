/*
 * A point of the road network, on a trigger collider that cars drive through; its forward is the
 * way traffic goes. Destinations are the waypoints a car may go on to (GetNextWaypoint picks one
 * at random, null at the end of a road). Stop holds the cars (red light), SpeedLimit is in km/h
 * (negative: cars must not pick it), Turn is the indicator to set, AdditionalPriorities are the
 * waypoints whose cars go first, and Characters the people crossing here. Cars heading for a
 * waypoint register with it, so that others can see whether it is busy; destroyed cars drop out.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrafficWaypoint : MonoBehaviour
{
	public TrafficWaypoint[] Destinations = new TrafficWaypoint[0];
	public TrafficWaypoint[] AdditionalPriorities = new TrafficWaypoint[0];
	public float SpeedLimit = 50f;
	public TurnDirection Turn;
	public bool Stop;
	public List<GameObject> Characters = new List<GameObject>();

	private Transform _transf;
	private List<TrafficLogic> _vehicles = new List<TrafficLogic>();
	private List<SimpleTraffic> _simpleVehicles = new List<SimpleTraffic>();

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

	public IEnumerable<TrafficLogic> Vehicles
	{
		get
		{
			_vehicles.RemoveAll(v => v == null);
			return _vehicles;
		}
	}

	public IEnumerable<SimpleTraffic> SimpleVehicles
	{
		get
		{
			_simpleVehicles.RemoveAll(v => v == null);
			return _simpleVehicles;
		}
	}

	public TrafficWaypoint GetNextWaypoint()
	{
		if (Destinations.Length == 0)
			return null;

		return Destinations[Random.Range(0, Destinations.Length)];
	}

	public void AddPriorityVehicle(TrafficLogic vehicle)
	{
		if (!_vehicles.Contains(vehicle))
			_vehicles.Add(vehicle);
	}

	public void RemovePriorityVehicle(TrafficLogic vehicle)
	{
		_vehicles.Remove(vehicle);
	}

	public int GetPriorityVehicleCount()
	{
		_vehicles.RemoveAll(v => v == null);
		return _vehicles.Count;
	}

	public void AddSimpleVehicle(SimpleTraffic vehicle)
	{
		if (!_simpleVehicles.Contains(vehicle))
			_simpleVehicles.Add(vehicle);
	}

	public void RemoveSimpleVehicle(SimpleTraffic vehicle)
	{
		_simpleVehicles.Remove(vehicle);
	}

	public int GetSimpleVehicleCount()
	{
		_simpleVehicles.RemoveAll(v => v == null);
		return _simpleVehicles.Count;
	}
}
