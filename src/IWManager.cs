/*
 * The world: a grid of cells (IWCell at grid position X, Y, CellSize apart). LoadWorld reads the
 * map, a JSON file that ships in Resources/Maps: for each cell key "X_Y" the name of its cell
 * prefab (one of CellPrefabs) and the custom data of its assets by asset name (an asset left out
 * keeps what its prefab gives). The cells are then made from their prefabs, one a frame
 * (Progress, IsReady), and wait inactive. The cells within one step of the player are built
 * (activated, their assets given their custom data and shown), the others released; a floating
 * origin keeps a chosen cell at the scene origin. Routes run cell by cell over the roads that
 * join neighbours, to a cell or to the nearest destinations of a kind, and are followed as the
 * player drives: OnCellChanged object[] { cell, entry waypoint } on entering a cell,
 * OnPathUpdated (the route) on moving along it, OnTargetReached object[] { destination, route,
 * target index, target count } at its end, OnNextTarget object[] { destination, route } from
 * SetRouteTarget. Leaving the route routes again from there.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSONSS;
using UnityEngine;

public class IWManager : MonoBehaviour
{
	public class IWPathData
	{
		public IWCell cell;
		public IWDirection entry;
		public IWDirection exit;
	}

	public class IWRouteData
	{
		public List<IWPathData> path;
		public int pathidx;
		public IWDestinationType type;
		public IWDirection access;
		public IWDestination destination;
	}

	public class IWSubLevel
	{
		public string Name;
	}

	public class IWCellData
	{
		public IWCell cell;
		public IWSubLevel sublevel;
		public List<IWAssetData> assets = new List<IWAssetData>();
		public bool built;
	}

	public string Map = "world";
	public float CellSize = 100f;
	public IWCell[] CellPrefabs = new IWCell[0];

	public SSTools.CallbackArg OnPathUpdated;
	public SSTools.CallbackArg OnTargetReached;
	public SSTools.CallbackArg OnCellChanged;
	public SSTools.CallbackArg OnNextTarget;

	const string MapFolder = "Assets/Maps/";
	const float CheckTime = 1f;

	static readonly IWDirection[] _sides = { IWDirection.IWNorth, IWDirection.IWSouth, IWDirection.IWWest, IWDirection.IWEast };

	private static IWManager _instance;

	private Dictionary<string, IWCellData> _cells = new Dictionary<string, IWCellData>();
	private IDictionary _map;
	private List<string> _preparing = new List<string>();
	private int _prepared;
	private bool _ready;
	private string _mapName;
	private int _assetQuality;
	private int _originX;
	private int _originY;
	private IWDirection _spawnEntry;
	private TrafficWaypoint _spawnWaypoint;
	private Transform _spawnPoint;
	private IWPlayer _player;
	private IWDirection _playerEntry;
	private IWRouteData _route;
	private float _nextCheck;

	public static IWManager Instance
	{
		get { return _instance; }
	}

	public int AssetQuality
	{
		set { _assetQuality = value; }
	}

	public string SavePath
	{
		get { return MapFolder + Map; }
	}

	public string MapName
	{
		get { return _mapName; }
	}

	public Dictionary<string, IWCellData> Cells
	{
		get { return _cells; }
	}

	public Transform SpawnPoint
	{
		get { return _spawnPoint; }
	}

	public IWRouteData RouteTarget
	{
		get { return _route; }
	}

	public int Progress
	{
		get { return (_preparing.Count == 0) ? 0 : _prepared * 100 / _preparing.Count; }
	}

	void Awake()
	{
		_instance = this;
	}

	public static Vector3 SideVector(IWDirection side)
	{
		switch (side)
		{
			case IWDirection.IWNorth: return Vector3.forward;
			case IWDirection.IWSouth: return -Vector3.forward;
			case IWDirection.IWWest: return -Vector3.right;
			case IWDirection.IWEast: return Vector3.right;
		}
		return Vector3.zero;
	}

	#region Loading and building
	public void LoadWorld(string path)
	{
		_mapName = path.Substring(path.LastIndexOf('/') + 1);
		_ready = false;
		_cells.Clear();
		TextAsset map = Resources.Load<TextAsset>("Maps/" + _mapName);
		_map = Json.Deserialize(map.text) as IDictionary;
		_preparing = new List<string>();
		foreach (string key in _map.Keys)
		{
			_preparing.Add(key);
		}
		_prepared = 0;
	}

	public bool IsReady()
	{
		return _ready;
	}

	void Update()
	{
		if (!_ready)
		{
			if (_mapName != null)
			{
				if (_prepared < _preparing.Count)
				{
					PrepareCell(_preparing[_prepared++]);
				}
				if (_prepared == _preparing.Count)
				{
					LinkCells();
					_ready = true;
				}
			}
			return;
		}

		if (_player == null)
			return;

		IWCell c = CellAt(_player.Transf.position);
		if (c != null && c != _player.Cell)
		{
			EnterCell(c);
			_nextCheck = 0f;
		}

		// A disabled cell (the depot with the player inside) keeps its released neighbours away.
		if (Time.time >= _nextCheck && _player.Cell != null && _player.Cell.enabled)
		{
			_nextCheck = Time.time + CheckTime;
			BuildAround(_player.Cell);
			UpdateDrawDistances();
		}
	}

	// Makes the cell from its prefab; it waits inactive, named by its key, until it is built.
	void PrepareCell(string key)
	{
		IDictionary data = _map[key] as IDictionary;
		IWCell prefab = System.Array.Find(CellPrefabs, p => p.name == (string)data["cell"]);
		IWCell c = Instantiate(prefab);
		c.gameObject.SetActive(false);
		c.name = key;
		c.transform.parent = transform;
		int i = key.IndexOf('_');
		c.X = int.Parse(key.Substring(0, i));
		c.Y = int.Parse(key.Substring(i + 1));
		Place(c);

		IWCellData cd = new IWCellData();
		cd.cell = c;
		IDictionary custom = data.Contains("assets") ? data["assets"] as IDictionary : null;
		foreach (IWAsset a in c.Assets)
		{
			IWAssetData ad = new IWAssetData();
			ad.asset = a;
			ad.custom = (custom != null && custom.Contains(a.name)) ? custom[a.name] : a.SerializeCustom();
			cd.assets.Add(ad);
		}
		_cells[key] = cd;
	}

	void LinkCells()
	{
		foreach (IWCellData cd in _cells.Values)
		{
			IWCell c = cd.cell;
			c.North = CellAt(c.X, c.Y + 1);
			c.South = CellAt(c.X, c.Y - 1);
			c.West = CellAt(c.X - 1, c.Y);
			c.East = CellAt(c.X + 1, c.Y);
		}
	}

	void Place(IWCell c)
	{
		c.transform.position = new Vector3((c.X - _originX) * CellSize, c.transform.position.y, (c.Y - _originY) * CellSize);
	}

	IWCell CellAt(int x, int y)
	{
		IWCellData cd;
		return _cells.TryGetValue(x + "_" + y, out cd) ? cd.cell : null;
	}

	IWCell CellAt(Vector3 pos)
	{
		return CellAt(Mathf.RoundToInt(pos.x / CellSize) + _originX, Mathf.RoundToInt(pos.z / CellSize) + _originY);
	}

	// A disabled cell (the depot, while it holds the player) stays until it is enabled again.
	void BuildAround(IWCell c)
	{
		foreach (IWCellData cd in _cells.Values)
		{
			bool near = Mathf.Abs(cd.cell.X - c.X) <= 1 && Mathf.Abs(cd.cell.Y - c.Y) <= 1;
			if (near && !cd.built)
			{
				Build(cd);
			}
			else if (!near && cd.built && cd.cell.enabled)
			{
				Release(cd);
			}
		}
	}

	void Build(IWCellData cd)
	{
		cd.built = true;
		cd.cell.gameObject.SetActive(true);
		foreach (IWAssetData ad in cd.assets)
		{
			// As made from its prefab, active, while it takes its data; then shown as far as it is seen.
			ad.asset.gameObject.SetActive(true);
			ad.asset.DeSerializeCustom(ad.custom);
			ad.asset.Show(InDrawDistance(ad.asset));
		}
	}

	void Release(IWCellData cd)
	{
		foreach (IWAssetData ad in cd.assets)
		{
			ad.custom = ad.asset.SerializeCustom();
		}
		cd.cell.gameObject.SetActive(false);
		cd.built = false;
	}

	public void ReleaseCell(IWCell c)
	{
		IWCellData cd;
		if (_cells.TryGetValue(c.GetKey(), out cd) && cd.built)
		{
			Release(cd);
		}
	}

	public bool IsCellVisible(string key)
	{
		IWCellData cd;
		return _cells.TryGetValue(key, out cd) && cd.built;
	}

	void UpdateDrawDistances()
	{
		foreach (IWCellData cd in _cells.Values)
		{
			if (!cd.built || !cd.cell.enabled)
				continue;
			foreach (IWAssetData ad in cd.assets)
			{
				if (ad.asset.DrawDistance > 0f)
					ad.asset.Show(InDrawDistance(ad.asset));
			}
		}
	}

	bool InDrawDistance(IWAsset a)
	{
		if (a.DrawDistance <= 0f || _player == null)
			return true;

		// Low asset quality halves the draw distances.
		float d = (_assetQuality == 1) ? a.DrawDistance / 2f : a.DrawDistance;
		return (a.Transf.position - _player.Transf.position).sqrMagnitude <= d * d;
	}
	#endregion

	#region Spawn, player and origin
	public Vector3 InitializeSpawn(string cellKey, IWDirection entry)
	{
		IWCellData cd;
		if (!_cells.TryGetValue(cellKey, out cd))
			return Vector3.zero;

		Vector3 shift = SetWorldOrigin(cd.cell.X, cd.cell.Y);
		_spawnEntry = entry;
		_spawnWaypoint = EntryWaypoint(cd.cell, entry);
		if (_spawnWaypoint == null && cd.cell.Entries.Length > 0)
		{
			_spawnWaypoint = cd.cell.Entries[0].waypoint;
		}
		_spawnPoint = (_spawnWaypoint != null) ? _spawnWaypoint.Transf : cd.cell.transform;
		BuildAround(cd.cell);
		return shift;
	}

	public void InitializePlayer(IWPlayer player)
	{
		_player = player;
		_player.Waypoint = _spawnWaypoint;
		_nextCheck = 0f;
	}

	public Vector3 SetWorldOrigin(int x, int y)
	{
		Vector3 shift = new Vector3((_originX - x) * CellSize, 0f, (_originY - y) * CellSize);
		_originX = x;
		_originY = y;
		if (shift != Vector3.zero)
		{
			foreach (IWCellData cd in _cells.Values)
			{
				Place(cd.cell);
			}
		}
		return shift;
	}

	void EnterCell(IWCell c)
	{
		IWCell prev = _player.Cell;
		_playerEntry = (prev != null) ? SideFacing(c, prev) : _spawnEntry;
		TrafficWaypoint wp = EntryWaypoint(c, _playerEntry);
		_player.Cell = c;
		// Without a road on that side, routes start from the cell itself.
		_player.Waypoint = wp;
		if (_route != null)
		{
			FollowRoute(c);
		}
		if (OnCellChanged != null)
		{
			OnCellChanged(new object[] { c, wp });
		}
	}

	public static TrafficWaypoint EntryWaypoint(IWCell c, IWDirection side)
	{
		foreach (IWRoadData rd in c.Entries)
		{
			if (rd.direction == side)
				return rd.waypoint;
		}
		return null;
	}

	// The side of c that faces the other cell.
	static IWDirection SideFacing(IWCell c, IWCell other)
	{
		if (other.X < c.X)
			return IWDirection.IWWest;
		if (other.X > c.X)
			return IWDirection.IWEast;
		if (other.Y > c.Y)
			return IWDirection.IWNorth;
		return IWDirection.IWSouth;
	}
	#endregion

	#region Routes
	public IWRouteData FindRouteToCell(int x, int y, IWDirection accessFrom, TrafficWaypoint from, IWDestinationType type, bool activate)
	{
		IWRouteData rd = Route(StartCell(from), CellAt(x, y), accessFrom, type);
		if (activate && rd.path != null)
		{
			SetRoute(rd);
		}
		return rd;
	}

	public IWRouteData FindRouteToTarget(int x, int y, IWDirection accessFrom, IWDestinationType type, IWCell from)
	{
		IWRouteData rd = Route(from, CellAt(x, y), accessFrom, type);
		return (rd.path != null) ? rd : null;
	}

	// Routes to the nearest destinations of the type (nearest first), at most maxResults of them;
	// filter (given the asset's IWAssetData) may turn destinations down, and exclude is left out.
	public IWRouteData[] FindDestinationRoute(IWCell from, TrafficWaypoint wp, IWDestinationType type, int maxResults, SSTools.IsCallbackArg filter, IWAsset exclude)
	{
		IWCell start = (from != null) ? from : StartCell(wp);
		List<IWRouteData> routes = new List<IWRouteData>();
		foreach (IWCellData cd in _cells.Values)
		{
			foreach (IWAssetData ad in cd.assets)
			{
				if (ad.asset.Destination != type || ad.asset == exclude || (filter != null && !filter(ad)))
					continue;

				IWRouteData rd = Route(start, cd.cell, 0, type);
				if (rd.path != null)
				{
					rd.destination.Asset = ad.asset;
					routes.Add(rd);
				}
			}
		}
		routes.Sort((a, b) => a.path.Count - b.path.Count);
		if (routes.Count > maxResults)
		{
			routes.RemoveRange(maxResults, routes.Count - maxResults);
		}
		return routes.ToArray();
	}

	public void SetRoute(IWRouteData rd)
	{
		_route = rd;
		_route.pathidx = 0;
	}

	// A route has one target: target 0 is announced again, a later one ends the route.
	public void SetRouteTarget(int index)
	{
		if (_route == null)
			return;

		if (index > 0)
		{
			ClearRoute();
		}
		else if (OnNextTarget != null)
		{
			OnNextTarget(new object[] { _route.destination, _route });
		}
	}

	public void ClearRoute()
	{
		_route = null;
	}

	public void HideDirectionArrows()
	{
		foreach (IWCellData cd in _cells.Values)
		{
			cd.cell.HideDirectionArrow();
		}
	}

	IWCell StartCell(TrafficWaypoint from)
	{
		IWCell c = (from != null) ? from.GetComponentInParent<IWCell>() : null;
		if (c == null && _player != null)
		{
			c = _player.Cell;
		}
		return c;
	}

	IWRouteData Route(IWCell from, IWCell to, IWDirection access, IWDestinationType type)
	{
		IWRouteData rd = new IWRouteData();
		rd.type = type;
		rd.access = access;
		rd.path = FindPath(from, to, access);
		rd.destination = new IWDestination();
		if (to != null)
		{
			foreach (IWAsset a in to.Assets)
			{
				if (a.Destination == type)
				{
					rd.destination.Asset = a;
					break;
				}
			}
		}
		return rd;
	}

	// Breadth first over the roads joining neighbours; the target counts only when entered from a
	// side in access (any side when access is 0). Null when there is no way.
	List<IWPathData> FindPath(IWCell from, IWCell to, IWDirection access)
	{
		if (from == null || to == null)
			return null;

		Dictionary<IWCell, IWCell> previous = new Dictionary<IWCell, IWCell>();
		Queue<IWCell> open = new Queue<IWCell>();
		previous[from] = null;
		open.Enqueue(from);
		while (open.Count > 0 && !previous.ContainsKey(to))
		{
			IWCell c = open.Dequeue();
			foreach (IWDirection side in _sides)
			{
				IWCell n = Neighbour(c, side);
				IWDirection back = Opposite(side);
				if (n == null || previous.ContainsKey(n) || !c.IsExit(side) || !n.IsExit(back))
					continue;
				if (n == to && access != 0 && (back & access) == 0)
					continue;
				previous[n] = c;
				open.Enqueue(n);
			}
		}
		if (!previous.ContainsKey(to))
			return null;

		List<IWPathData> path = new List<IWPathData>();
		IWDirection exit = 0;
		for (IWCell c = to; c != null; c = previous[c])
		{
			IWCell p = previous[c];
			IWPathData pd = new IWPathData();
			pd.cell = c;
			pd.entry = (p != null) ? SideFacing(c, p) : _playerEntry;
			pd.exit = exit;
			path.Insert(0, pd);
			exit = (p != null) ? SideFacing(p, c) : 0;
		}
		return path;
	}

	void FollowRoute(IWCell c)
	{
		int i = _route.path.FindIndex(_route.pathidx, pd => pd.cell == c);
		if (i == _route.pathidx)
			return;

		_route.path[_route.pathidx].cell.HideDirectionArrow();
		if (i < 0)
		{
			List<IWPathData> path = FindPath(c, _route.path[_route.path.Count - 1].cell, _route.access);
			if (path == null)
				return;
			_route.path = path;
			i = 0;
		}
		_route.pathidx = i;
		IWPathData here = _route.path[i];
		c.ShowDirectionArrow(here.entry, here.exit);
		if (OnPathUpdated != null)
		{
			OnPathUpdated(_route);
		}
		if (i == _route.path.Count - 1 && OnTargetReached != null)
		{
			OnTargetReached(new object[] { _route.destination, _route, 0, 1 });
		}
	}

	public static IWCell Neighbour(IWCell c, IWDirection side)
	{
		switch (side)
		{
			case IWDirection.IWNorth: return c.North;
			case IWDirection.IWSouth: return c.South;
			case IWDirection.IWWest: return c.West;
			default: return c.East;
		}
	}

	public static IWDirection Opposite(IWDirection side)
	{
		switch (side)
		{
			case IWDirection.IWNorth: return IWDirection.IWSouth;
			case IWDirection.IWSouth: return IWDirection.IWNorth;
			case IWDirection.IWWest: return IWDirection.IWEast;
			default: return IWDirection.IWWest;
		}
	}
	#endregion
}
