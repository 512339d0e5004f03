/*
 * One square of the world's road grid, at grid position X, Y (key "X_Y"). IWManager places it,
 * links its neighbours and builds or releases it around the player. Its roads are listed per side:
 * Entries are the waypoints where traffic comes in, Exits those where it goes out. Arrow, when set,
 * shows the route through the cell, pointing to the side where the route leaves.
 */
using System.Collections.Generic;
using UnityEngine;

public class IWCell : MonoBehaviour
{
	public int X;
	public int Y;
	public IWRoadData[] Entries = new IWRoadData[0];
	public IWRoadData[] Exits = new IWRoadData[0];
	public GameObject Arrow;

	[HideInInspector]
	public IWCell North, South, West, East;

	private List<IWAsset> _assets;

	public List<IWAsset> Assets
	{
		get
		{
			if (_assets == null)
			{
				_assets = new List<IWAsset>(GetComponentsInChildren<IWAsset>(true));
			}
			return _assets;
		}
	}

	public string GetKey()
	{
		return X + "_" + Y;
	}

	public bool IsExit(IWDirection side)
	{
		foreach (IWRoadData rd in Exits)
		{
			if (rd.direction == side)
				return true;
		}
		return false;
	}

	public bool IsNorthEntry(TrafficWaypoint wp)
	{
		return IsEntry(IWDirection.IWNorth, wp);
	}

	public bool IsSouthEntry(TrafficWaypoint wp)
	{
		return IsEntry(IWDirection.IWSouth, wp);
	}

	public bool IsWestEntry(TrafficWaypoint wp)
	{
		return IsEntry(IWDirection.IWWest, wp);
	}

	public bool IsEastEntry(TrafficWaypoint wp)
	{
		return IsEntry(IWDirection.IWEast, wp);
	}

	bool IsEntry(IWDirection side, TrafficWaypoint wp)
	{
		foreach (IWRoadData rd in Entries)
		{
			if (wp != null && rd.direction == side && rd.waypoint == wp)
				return true;
		}
		return false;
	}

	public virtual void ShowDirectionArrow(IWDirection cellentry, IWDirection cellexit)
	{
		if (Arrow)
		{
			// The last cell of a route has no exit: the arrow points in from the entry side.
			Vector3 dir = (cellexit != 0) ? IWManager.SideVector(cellexit) : -IWManager.SideVector(cellentry);
			if (dir != Vector3.zero)
				Arrow.transform.rotation = Quaternion.LookRotation(dir);
			Arrow.SetActive(true);
		}
	}

	public virtual void HideDirectionArrow()
	{
		if (Arrow)
			Arrow.SetActive(false);
	}

	// The cell's own cars (SimpleTraffic under it) stop, and later go on.
	public void SuspendNPCs()
	{
		foreach (SimpleTraffic st in GetComponentsInChildren<SimpleTraffic>())
		{
			st.Suspend();
		}
	}

	public void ResumeNPCs()
	{
		foreach (SimpleTraffic st in GetComponentsInChildren<SimpleTraffic>())
		{
			st.Resume();
		}
	}

	public void GetAllTrafficEntries(BetterList<IWRoadData> entries, BetterList<IWRoadData> exits)
	{
		foreach (IWRoadData rd in Entries)
		{
			entries.Add(rd);
		}
		foreach (IWRoadData rd in Exits)
		{
			exits.Add(rd);
		}
	}
}
