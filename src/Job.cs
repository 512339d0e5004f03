/*
 * Describes one delivery job built from a positional list: id, cargo id, name, weight, light-truck
 * flag, trailer type and cargo type. The numbers arrive as long, as JSON parsing gives them, and
 * are narrowed to int. The route is a string list set through TargetDestination. Entry 0 is the
 * pickup, shown with its last space-separated word removed, and entries 1 to 3 are the delivery
 * port, the export destination and its map. Extra JobDestination entries are added and read by
 * index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic; 

public class Job
{
	private int _id;
	private string _name;
	private bool _lightTruck;
	private int _trailer;
	private int _cargotype;
	private int _cargoid;
	private int _weight;
	
	private List<string> _targetes;
	private int _progress;
	private string _pickup = null;
	
	// Additional destinations
	private BetterList<JobDestination> _destinations = new BetterList<JobDestination>();
	
	// Constructor
	public Job(IList data)
	{
		// An empty list leaves every field at its default and Data null.
		if(data.Count > 0)
		{
			_lst = data;
			_id = (int)((long)data[0]);
			_cargoid = (int)((long)data[1]);
			_name = (data[2] as string);
			_weight = (int)((long)data[3]);
			// Any nonzero value means a light truck.
			_lightTruck = ((int)((long)data[4]) != 0 ? true : false);
			_trailer = (int)((long)data[5]);
			_cargotype = (int)((long)data[6]);
		}
	}
	
	private IList _lst;
	public IList Data { get { return _lst; } }
	
	public BetterList<JobDestination> Destinations
	{
		get { return _destinations; }
	}
	public void AddDestination(JobDestination jd)
	{
		_destinations.Add(jd);
	}
	public JobDestination GetDestination(int idx)
	{
		// Returns null when idx is past the end instead of throwing.
		if(_destinations.Count > idx)
		{
			return _destinations[idx];
		}
		return null;
	}
	
	// Weight to be carried
	public int Weight
	{
		get { return _weight; }
	}

	// Pickup location
	public string Pickup { get { return _pickup; } set { _pickup = value; } }
	
	
	// Destination
	public string Destination
	{
		// Cuts the first target at its last space, so "Harbor North" gives "Harbor" and "Depot"
		// stays "Depot"; an empty target list gives an empty string.
		get {
			if(_targetes.Count > 0)
			{
				int pos = _targetes[0].LastIndexOf(" ");
				if(pos >= 0)
					return _targetes[0].Substring(0, pos);
			
				return _targetes[0];
			}
			
			return string.Empty;
		}
	}
	
	public bool International
	{
		// More than one target means the job runs through a port.
		get { return ( _targetes != null && _targetes.Count > 1); }
	}
	
	// Where the truck should go to
	public string PickupPort
	{
		// Uses the same cut as Destination on the first target.
		get {
			if(_targetes.Count > 0)
			{
				int pos = _targetes[0].LastIndexOf(" ");
				if(pos >= 0)
					return _targetes[0].Substring(0, pos);
			
				return _targetes[0];
			}
			return string.Empty;
		}
	}
	
	// Where the port needs to deliver to
	public string DeliveryPort
	{
		get {
			if(_targetes.Count > 1)
			{
				return _targetes[1];
			}
			return string.Empty;
		}
	}
	
	// Where the export needs to deliver to.
	public string DeliveryDestination
	{
		get {
			if(_targetes.Count > 2)
			{
				return _targetes[2];
			}
			return string.Empty;
		}
	}
	
	// What map the delivery destination is based on
	public string DeliveryMap
	{
		get {
			if(_targetes.Count > 3)
			{
				return _targetes[3];
			}
			return string.Empty;
		}
	}
	
	// List of destinations
	public List<string> TargetDestination
	{
		get { return _targetes; }
		set { _targetes = value; }
	}
	
	// If the player has completed any parts of the journey yet.
	public int Progress
	{
		get { return _progress; }
		set { _progress = value; }
	}
	
	// Truck type
	public int TrailerType
	{
		get { return _trailer; }
	}
	
	public int CargoType
	{
		get { return _cargotype; }
	}
	
	public bool LightTruck
	{
		get { return _lightTruck; }
	}
	
	public string Name
	{
		get { return _name; }
	}
	
	public int ID
	{
		get { return _id; }
	}
	
	public int CargoID
	{
		get { return _cargoid; }
	}
	
	public void ClearDestinations()
	{
		_destinations.Clear();
	}
	
	public string DestinationCompanyIcon { get; set; }
	public string DestinationCompany { get; set; }
}
