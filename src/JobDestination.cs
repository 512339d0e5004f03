/*
 * Holds one extra job destination read from a positional list of index, rough distance, reward and
 * name. Numbers arrive as long and are narrowed to int, and an empty list leaves the defaults.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JobDestination
{
	private int _idx;
	private int _simpledistance;
	private int _reward;
	private string _name;
	
	// Constructor basic data
	public JobDestination(IList data)
	{
		if(data.Count > 0)
		{
			_idx = (int)(long)data[0];
			_simpledistance = (int)(long)data[1];
			_reward = (int)(long)data[2];
			_name = data[3] as string;
		}
	}
	
	public int Idx { get { return _idx; } }
	public int Simpledistance { get { return _simpledistance; } }
	public int Reward { get { return _reward; } }
	public string Name { get { return _name; } }
}
