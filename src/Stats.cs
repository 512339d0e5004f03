/*
 * Wraps one stats dictionary that the profile's stats list shares, so setters change the profile
 * data directly. Fuel is stored as given, while the other numbers are scaled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic; 

// Data is divided by 31 when returned and returns a int as this is how a server returns it.
// Data is multiplied by 31 when stored to maintain compatability with server.

// Represents one level of gameplay or one level of progress
public class Stats
{
	// Dictionary containing raw data sent to or requested from the server.
	private IDictionary _dict;
	public Stats(IDictionary dict)
	{
		_dict = dict;
	}

	// Get date for server save
	public IDictionary Dict
	{
		get { return _dict; }
	}

	// Get data for local save.
	public IDictionary StatDict
	{
		// Builds a separate copy with every integer entry but fuel divided by 31, leaving fuel,
		// floats and strings unchanged.
		get {
			Dictionary<string, System.Object> data = new Dictionary<string, System.Object>();
			foreach(string key in _dict.Keys)
			{
				object o = _dict[key];
				// Long values come from JSON parsing (fuel too, when whole) and int values from the
				// setters; both are divided, so a stored 3720 becomes 120.
				if(o.GetType() == typeof(Int64) && key != "fuel")
				{
					data.Add(key, ((int)(Int64)o)/31);
				}
				else if(o.GetType() == typeof(int))
				{
					data.Add (key, ((int)o)/31);
				}
				else
				{
					data.Add(key, o);
				}
			}
			return data;
		}
	}
	
	public int PlayTime
	{
		get { return SSTools.GetDictInt("time", _dict) / 31; }
		// Setting 120 seconds stores 3720; integer division returns 120.
		set { _dict["time"] = value * 31; }
	}
	
	public int Distance
	{
		get { return SSTools.GetDictInt("distance", _dict) / 31; }
		set { _dict["distance"] = value * 31; }
	}
	
	public float Fuel
	{
		get { return SSTools.GetDictFloat("fuel", _dict); }
		set { _dict["fuel"] = value; }
	}
	
	public int Jobs
	{
		get { return SSTools.GetDictInt("jobs", _dict) / 31; }
		set { _dict["jobs"] = value * 31; }
	}
	
	public int VehicleId
	{
		get { return SSTools.GetDictInt("vid", _dict) / 31; }
		set { _dict["vid"] = value * 31; }
	}
}
