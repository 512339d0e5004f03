/*
 * Runs the traffic cars. While it runs it keeps up to MaxCars cars (copies of Prefabs) on the
 * roads around the player: once a second a car starts at an entry waypoint of the player's cell
 * or a built neighbour, heading for that waypoint, where the waypoint is not in the player's face,
 * not next to another car and allowed by the custom safe check. The roads go on across the cells:
 * each exit leads to the neighbour's entry on that side, and an exit with no road beyond is closed
 * to traffic (negative SpeedLimit), as is a waypoint that leads only to closed ones. Cars go
 * (RemoveRunning) at the end of their road, when far from the player or when their way lies in no
 * built cell. Suspend stops the cars and the spawning, Resume starts both again, Clear removes
 * every car. It starts suspended.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrafficSystem : MonoBehaviour
{
	public GameObject[] Prefabs = new GameObject[0];
	public int MaxCars = 8;

	const float SpawnTime = 1f;
	const float SpawnDistance = 40f;
	const float RemoveDistance = 250f;
	const float CarSpacing = 10f;

	private static TrafficSystem _instance;

	private List<GameObject> _running = new List<GameObject>();
	private bool _suspended = true;
	private SSTools.IsCallbackArg _safeCheck;
	private float _nextSpawn;
	private bool _linked;

	public static TrafficSystem Instance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	public void SetCustomSafeCheck(SSTools.IsCallbackArg check)
	{
		_safeCheck = check;
	}

	public void Suspend()
	{
		_suspended = true;
		SetRunning(false);
	}

	public void Resume()
	{
		_suspended = false;
		SetRunning(true);
	}

	public void Clear()
	{
		foreach (GameObject car in _running)
		{
			Destroy(car);
		}
		_running.Clear();
	}

	public void RemoveRunning(GameObject car)
	{
		_running.Remove(car);
		Destroy(car);
	}

	void Update()
	{
		if (_suspended || Time.time < _nextSpawn || IWPlayer.Instance == null)
			return;

		_nextSpawn = Time.time + SpawnTime;
		LinkRoads();
		Vector3 player = IWPlayer.Instance.Transf.position;
		_running.RemoveAll(car => car == null);
		foreach (GameObject car in _running.ToArray())
		{
			if ((car.transform.position - player).sqrMagnitude > RemoveDistance * RemoveDistance || IsLost(car))
			{
				RemoveRunning(car);
			}
		}

		if (_running.Count < MaxCars && Prefabs.Length > 0)
		{
			TrafficWaypoint wp = PickStart(IWPlayer.Instance.Cell, player);
			if (wp != null)
			{
				Spawn(wp);
			}
		}
	}

	void LinkRoads()
	{
		IWManager iw = IWManager.Instance;
		if (_linked || iw == null || !iw.IsReady())
			return;

		_linked = true;
		foreach (IWManager.IWCellData cd in iw.Cells.Values)
		{
			foreach (IWRoadData exit in cd.cell.Exits)
			{
				IWCell next = IWManager.Neighbour(cd.cell, exit.direction);
				TrafficWaypoint entry = (next != null) ? IWManager.EntryWaypoint(next, IWManager.Opposite(exit.direction)) : null;
				exit.waypoint.Destinations = (entry != null) ? new TrafficWaypoint[] { entry } : new TrafficWaypoint[0];
				if (entry == null)
					exit.waypoint.SpeedLimit = -1f;
			}
		}
		// A waypoint that leads only to closed ones is closed too.
		for (bool closed = true; closed; )
		{
			closed = false;
			foreach (TrafficWaypoint wp in iw.GetComponentsInChildren<TrafficWaypoint>(true))
			{
				if (wp.SpeedLimit >= 0f && wp.Destinations.Length > 0 && System.Array.TrueForAll(wp.Destinations, d => d.SpeedLimit < 0f))
				{
					wp.SpeedLimit = -1f;
					closed = true;
				}
			}
		}
	}

	// A car whose way (the waypoints it heads for) lies in no built cell.
	bool IsLost(GameObject car)
	{
		TrafficLogic tl = car.GetComponent<TrafficLogic>();
		SimpleTraffic st = car.GetComponent<SimpleTraffic>();
		foreach (IWManager.IWCellData cd in IWManager.Instance.Cells.Values)
		{
			if (cd.built && ((tl && tl.IsDepending(cd.cell.transform)) || (st && st.IsDepending(cd.cell.transform))))
				return false;
		}
		return true;
	}

	TrafficWaypoint PickStart(IWCell cell, Vector3 player)
	{
		if (cell == null)
			return null;

		List<TrafficWaypoint> free = new List<TrafficWaypoint>();
		foreach (IWCell c in new IWCell[] { cell, cell.North, cell.South, cell.West, cell.East })
		{
			if (c == null || !c.isActiveAndEnabled)
				continue;
			foreach (IWRoadData rd in c.Entries)
			{
				if (IsFree(rd.waypoint, player))
					free.Add(rd.waypoint);
			}
		}
		return (free.Count > 0) ? free[Random.Range(0, free.Count)] : null;
	}

	bool IsFree(TrafficWaypoint wp, Vector3 player)
	{
		if (wp == null || wp.SpeedLimit < 0f || (wp.Transf.position - player).sqrMagnitude < SpawnDistance * SpawnDistance)
			return false;
		if (_safeCheck != null && !_safeCheck(wp))
			return false;
		foreach (GameObject car in _running)
		{
			if ((car.transform.position - wp.Transf.position).sqrMagnitude < CarSpacing * CarSpacing)
				return false;
		}
		return true;
	}

	void Spawn(TrafficWaypoint wp)
	{
		GameObject car = Instantiate(Prefabs[Random.Range(0, Prefabs.Length)], wp.Transf.position, wp.Transf.rotation);
		car.SetActive(true);
		// A SimpleTraffic car takes the waypoint it starts on by itself.
		TrafficLogic tl = car.GetComponent<TrafficLogic>();
		if (tl)
			tl.Next = wp;
		_running.Add(car);
	}

	void SetRunning(bool run)
	{
		_running.RemoveAll(car => car == null);
		foreach (GameObject car in _running)
		{
			TrafficLogic tl = car.GetComponent<TrafficLogic>();
			if (tl)
			{
				if (run)
					tl.Resume();
				else
					tl.Suspend();
			}
			SimpleTraffic st = car.GetComponent<SimpleTraffic>();
			if (st)
			{
				if (run)
					st.Resume();
				else
					st.Suspend();
			}
		}
	}
}
