/*
 * Wraps a profile dictionary from the server or a save and reads and writes its entries in place,
 * so changes land in the same dictionary LocalPlayer serializes. Stats are a list of plain
 * dictionaries under "stats", each wrapped on demand by a Stats object that shares it.
 */
using System;
using System.Collections;
using System.Collections.Generic;


public class Profile 
{	
	public Profile(IDictionary dict)
	{
		_dict = dict;
	}
	


	// Has profile been saved to server.
	public bool Secure { get; set; } // Instruction received from server indicating profile has been saved!

	// Data object from server representing this profile.
	private IDictionary _dict;
	public IDictionary Dict { get { return _dict; } }
	
	public int ID
	{
		get { return SSTools.GetDictInt("id", _dict); }
		set { _dict["id"] = value; } 
	}
	
	public string SaveKey
	{
		get { return _dict["savekey"] as string; }
		set { _dict["savekey"] = value; }
	}
	
	public string UniqueId
	{
		get { return _dict["uniqueid"] as string; }
		set { _dict["uniqueid"] = value; }
	}
	
	public bool Saved
	{
		get { return (SSTools.GetDictInt("saved",_dict) != 0); }
		// Stored as 1 or 0; any nonzero value reads as true.
		set { _dict["saved"] = value ? 1:0; }
	}
	
	public int StatSerial
	{
		get { return SSTools.GetDictInt("statserial",_dict); }
		set { _dict["statserial"] = value; }
	}
	
	// User name
	public string Name { get { return _dict["name"] as string; } set { _dict["name"] = value; } }
	
	// Stats
	public IList Stats
	{
		// Creates an empty list on first read, so AddStats and GetNextStats always have one.
		get {
			if(!_dict.Contains("stats"))
				_dict["stats"] = new List<Object>();
			return (_dict["stats"] as IList);
		}
		set { _dict["stats"] = value; }
	}
	public Stats AddStats()
	{
		Dictionary<string, Object> dict = new Dictionary<string, object>();
		IList stats = this.Stats;
		stats.Add(dict);
		return new Stats(dict);
	}
	
	/// <summary>
	/// Removes by dictionary reference, so any Stats wrapping that dictionary works.
	/// </summary>
	public void RemoveStats(Stats s)
	{
		if(_dict.Contains("stats"))
		{
			(_dict["stats"] as IList).Remove(s.Dict);
		}
	}
	
	/// <summary>
	/// Returns the most recently added entry, or null when none exist; each call makes a new
	/// wrapper around the same dictionary.
	/// </summary>
	public Stats GetNextStats()
	{
		IList stats = this.Stats;
		if(stats.Count > 0 )
		{
			return new Stats(stats[(stats.Count-1)] as IDictionary);
		}		
		return null;
	}
}
