/*
 * Catalogue data for the game. PatientObjectData and FireObjectData wrap JSON rows whose key
 * encodes X and Y and carry save state as small lists. GameDataProperties persists across scene
 * loads, gathers vehicle and depot components from its children, and sorts a patient table loaded
 * from Resources into three category lists. It finds items by ID across depot mods and each
 * vehicle's paints, wheels, upgrades, life support and accessories. It also counts affordable
 * items, builds and restores save data, and grants or revokes items by IAPId.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSONSS;
using UnityEngine;

public class PatientObjectData
{
    public int Number;
    public string Name;
    public string Key;
    public int Category;
    public int AccessFrom;

    private int _resettime;
    private int _ls;
    private int _maxls;

    private int _x;
    private int _y;

    private int _lastgpsdistance;

    /// <summary>
    /// The row layout is key, category, AccessFrom, name. A key "12_34" splits at its first
    /// underscore into X 12 and Y 34; a key without an underscore makes IndexOf return -1, and
    /// Substring then throws.
    /// </summary>
    public PatientObjectData(int nr, IList lst)
    {
        var cat = System.Convert.ToInt32(lst[1]);

        AccessFrom = System.Convert.ToInt32(lst[2]);

        var name = lst[3] as string;
        var key = lst[0] as string;

        Number = nr;
        Name = name;
        Key = key;
        Category = cat;

        int index = key.IndexOf("_");

        _x = int.Parse(key.Substring(0, index));
        _y = int.Parse(key.Substring(index + 1));
    }

    /// <summary>
    /// Saves only [Number, resettime], and Deserialize reads index 1 back, so life support values
    /// are not persisted.
    /// </summary>
    public object Serialize()
    {
        return new List<object>() { Number, _resettime };
    }

    public void Deserialize(IList lst)
    {
        _resettime = System.Convert.ToInt32(lst[1]);
    }

    /// <summary>
    /// Clears the timers but keeps the row data, position and LastGPSDistance.
    /// </summary>
    public void Reset()
    {
        _ls = 0;
        _resettime = 0;
        _maxls = 0;
    }

    public int LastGPSDistance
    {
        get
        {
            return _lastgpsdistance;
        }

        set
        {
            _lastgpsdistance = value;
        }
    }

    public int X
    {
        get
        {
            return _x;
        }
    }

    public int Y
    {
        get
        {
            return _y;
        }
    }

    /// <summary>
    /// Stored as an absolute expiry in SSTools.Seconds, and read back as the seconds remaining,
    /// never below zero. Setting 60 at time 1000 stores 1060, and a read at 1045 gives 15.
    /// </summary>
    public int LifeSupport
    {
        get
        {
            int time = SSTools.Seconds();

            if (_ls - time > 0)
            {
                return _ls - time;
            }

            return 0;
        }

        set
        {
            _ls = SSTools.Seconds() + value;
        }
    }

    public int MaxLifeSupport
    {
        get
        {
            return _maxls;
        }
        set
        {
            _maxls = value;
        }
    }

    public int ResetTime
    {
        get
        {
            return _resettime;
        }

        set
        {
            _resettime = value;
        }
    }

    /// <summary>
    /// Tests the stored expiry rather than the remaining time, so an entry stays unavailable after
    /// its life support runs out until Reset clears it.
    /// </summary>
    public bool IsAvailable()
    {
        return _resettime == 0 && _ls == 0;
    }

}

public class FireObjectData
{
    public int Number;
    public string Name;
    public string Key;
    public int Category;

    private int _resettime;
    private int _firetime;
    private int _extime;
    private int _lod;

    private int _x;
    private int _y;

    private int _maxlod;
    private int _lastgpsdistance;

    /// <summary>
    /// The row layout is key, category, name, MaxLod. The key is split into X and Y the same way as
    /// for patients.
    /// </summary>
    public FireObjectData(int nr, IList lst)
    {
        var cat = System.Convert.ToInt32(lst[1]);
        var name = lst[2] as string;
        var key = lst[0] as string;

        Number = nr;
        Name = name;
        Key = key;
        Category = cat;
        _maxlod= System.Convert.ToInt32(lst[3]);

        int index = key.IndexOf("_");

        _x = int.Parse(key.Substring(0, index));
        _y = int.Parse(key.Substring(index + 1));
    }

    /// <summary>
    /// Saves [Number, resettime, firetime, lod], and Deserialize reads the same order.
    /// ExtinguishTime and MaxLod are not saved.
    /// </summary>
    public object Serialize()
    {
        return new List<object>() { Number, _resettime, _firetime, _lod };
    }

    public void Deserialize(IList lst)
    {
        _resettime = System.Convert.ToInt32(lst[1]);
        _firetime = System.Convert.ToInt32(lst[2]);
        _lod = System.Convert.ToInt32(lst[3]);
    }

    /// <summary>
    /// Clears everything Serialize writes, plus the extinguish time. MaxLod and the position are
    /// kept.
    /// </summary>
    public void Reset()
    {
        _firetime = 0;
        _resettime = 0;
        _lod = 0;
        _extime = 0;
    }

    public int MaxLod
    {
        get
        {
            return _maxlod;
        }
    }

    public int LastGPSDistance
    {
        get
        {
            return _lastgpsdistance;
        }

        set
        {
            _lastgpsdistance = value;
        }
    }

    public int X
    {
        get
        {
            return _x;
        }
    }

    public int Y
    {
        get
        {
            return _y;
        }
    }

    public int FireTime
    {
        get
        {
            return _firetime;
        }

        set
        {
            _firetime = value;
        }
    }

    public int ExtinguishTime
    {
        get
        {
            return _extime;
        }

        set
        {
            _extime = value;
        }
    }

    public int ResetTime
    {
        get
        {
            return _resettime;
        }

        set
        {
            _resettime = value;
        }
    }

    public int FireLod
    {
        get
        {
            return _lod;
        }

        set
        {
            _lod = value;
        }
    }

    /// <summary>
    /// A zero fire time with a reset time set counts as burned. IsAvailable needs both to be zero,
    /// so no entry is both burned and available.
    /// </summary>
    public bool Burned
    {
        get
        {
            return _firetime == 0 && _resettime != 0;
        }
    }

    public bool IsAvailable()
    {
        return _resettime == 0 && _firetime == 0;
    }
}

public class GameDataProperties : MonoBehaviour
{
    private VehicleProperties[] _vehicles;
    /// <summary>
    /// Maps a vehicle ID to its index in _vehicles. The array is sized to the vehicle count plus
    /// one, so IDs must not exceed that count.
    /// </summary>
    private int[] _vehicleidmap;
    private DepotProperties[] _depotmods;

    private Dictionary<int, PatientObjectData> _podmap = new Dictionary<int, PatientObjectData>();
    private BetterList<PatientObjectData> _cat1pod = new BetterList<PatientObjectData>();
    private BetterList<PatientObjectData> _cat2pod = new BetterList<PatientObjectData>();
    private BetterList<PatientObjectData> _cat3pod = new BetterList<PatientObjectData>();
    /// <summary>
    /// Saved patient data set by callers and written under "POD" by Data. This class never reads
    /// inside it.
    /// </summary>
    private IDictionary _poddata;

    /// <summary>
    /// Rebuilds the vehicle and depot lookups from child components and reloads the patient table.
    /// The lists are cleared first, so repeat calls from the lazy properties neither duplicate
    /// entries nor make the map's Add throw.
    /// </summary>
    public void Initialize()
    {
        _vehicles = GetComponentsInChildren<VehicleProperties>();
        _vehicleidmap = new int[_vehicles.Length + 1];

        for (int i = 0 ; i < _vehicles.Length; i++)
        {
            _vehicles[i].DataIdx = i;
            _vehicleidmap[_vehicles[i].ID] = i;
        }

        _depotmods = GetComponentsInChildren<DepotProperties>();

        string filename = "EASData.json";

        // Resources.Load takes a path without an extension, so the name is cut at its last dot.
        filename = filename.Substring(0, filename.LastIndexOf("."));

        var textasset = Resources.Load(filename) as TextAsset;

        // The variable is reused to hold the file's text.
        filename = textasset.text;

        _podmap.Clear();
        _cat1pod.Clear();
        _cat2pod.Clear();
        _cat3pod.Clear();

        // The top level is an object keyed by patient number as a string, with a row list as each
        // value. A non-numeric key makes int.Parse throw.
        var md = MiniJSONSS.Json.Deserialize(filename) as IDictionary;

        foreach (var key in md.Keys)
        {
            var ld = md[key] as IList;

            var num = int.Parse(key as string);
            var pod = new PatientObjectData(num, ld);

            _podmap.Add(num, pod);

            // Entries whose category is not 1, 2 or 3 stay in the map but are never picked by
            // GetPatientObjectData.
            if (pod.Category == 1)
            {
                _cat1pod.Add(pod);
            }

            if (pod.Category == 2)
            {
                _cat2pod.Add(pod);
            }

            if (pod.Category == 3)
            {
                _cat3pod.Add(pod);
            }
        }
    }

    /// <summary>
    /// Picks uniformly from the matching list, and any other category falls back to the first list.
    /// The integer Random.Range excludes its maximum, so a list of 5 yields indices 0 to 4.
    /// </summary>
    public PatientObjectData GetPatientObjectData(EmergencyCategory cat)
    {
        if (cat == EmergencyCategory.eSimple)
        {
            return _cat1pod[Random.Range(0, _cat1pod.Count)];
        }

        if (cat == EmergencyCategory.eNormal)
        {
            return _cat2pod[Random.Range(0, _cat2pod.Count)];
        }

        if (cat == EmergencyCategory.eDifficult)
        {
            return _cat3pod[Random.Range(0, _cat3pod.Count)];
        }

        return _cat1pod[Random.Range(0, _cat1pod.Count)];
    }

    /// <summary>
    /// Returns null for an unknown number.
    /// </summary>
    public PatientObjectData GetPatientObjectDataNum(int num)
    {
        if (_podmap.ContainsKey(num))
        {
            return _podmap[num];
        }

        return null;
    }

    /// <summary>
    /// Runs Initialize again when the array is missing or empty, which also reloads the patient
    /// table.
    /// </summary>
    public VehicleProperties[] Vehicles
    {
        get
        {
            if (_vehicles == null || _vehicles.Length == 0)
            {
                Initialize();
            }

            return _vehicles;
        }
    }

    public VehicleProperties GetVehicle(int id)
    {
        if (id < 0)
        {
            return null;
        }

        // Reads _vehicles directly, without the lazy Initialize. An ID that no vehicle has maps to
        // the array default 0 and returns the first vehicle.
        return _vehicles[_vehicleidmap[id]];
    }

    public DepotProperties[] DepotMods
    {
        get
        {
            if (_depotmods == null || _depotmods.Length == 0)
            {
                Initialize();
            }

            return _depotmods;
        }
    }

    /// <summary>
    /// Linear search; returns null when no depot mod has the ID.
    /// </summary>
    public DepotProperties GetDepotMod(int id)
    {
        foreach (var depot in DepotMods)
        {
            if (depot.ID == id)
            {
                return depot;
            }
        }

        return null;
    }

    public IDictionary PodData
    {
        get
        {
            return _poddata;
        }
        set
        {
            _poddata = value;
        }
    }

    /// <summary>
    /// Builds {"Vehicles": [...], "POD": ...}. A vehicle's data is kept only when its dictionary
    /// has more than one key, and POD is added only when it is non-empty.
    /// </summary>
    public object Data
    {
        get
        {
            var vehicles = new Dictionary<string, object>();

            var lst = new List<object>();

            foreach (var vehicle in Vehicles)
            {
                var data = vehicle.Data;
                var dv = data as IDictionary;

                if (dv.Keys.Count > 1)
                {
                    lst.Add(data);
                }
            }

            vehicles.Add("Vehicles", lst);

            if (_poddata != null && _poddata.Count > 0)
            {
                vehicles.Add("POD", _poddata);
            }

            return vehicles;
        }
        // Expects the same shape as a Dictionary<string, object>. POD is replaced only when
        // present, otherwise the previous value stays.
        set
        {
            var vehicles = value as Dictionary<string, object>;

            var lst = vehicles["Vehicles"] as IList;

            foreach (var dlst in lst)
            {
                var dv = dlst as IDictionary;

                var id = SSTools.GetDictInt("id", dv);

                // Each entry's "id" selects the vehicle through _vehicleidmap, so saved IDs must
                // exist in the current vehicle set.
                Vehicles[_vehicleidmap[id]].Data = dlst;
            }

            if (vehicles.ContainsKey("POD"))
            {
                _poddata = vehicles["POD"] as IDictionary;
            }
        }
    }

    /// <summary>
    /// Resets any equipped paint, wheel or accessory the local player does not own to 0 and reports
    /// whether anything changed.
    /// </summary>
    public bool UpdateActiveItems()
    {
        var local = LocalPlayer.Instance();
        bool changed = false;

        foreach (var v in Vehicles)
        {
            if (v.ActivePaint != 0 && !local.IsItem(v.ActivePaint))
            {
                v.ActivePaint = 0;
                changed = true;
            }

            if (v.ActiveWheel != 0 && !local.IsItem(v.ActiveWheel))
            {
                v.ActiveWheel = 0;
                changed = true;
            }

            // Slots are walked by index cast to AccessoryType, so the Accessories order must match
            // that enum.
            for (int i = 0; i < v.Accessories.Length; i++)
            {
                var id = v.GetAccessory((AccessoryType)i);

                if (id != 0 && !local.IsItem(id))
                {
                    v.SetAccessory((AccessoryType)i, 0);
                    changed = true;
                }
            }
        }

        return changed;
    }

    /// <summary>
    /// Searches depot mods first, then each vehicle's paints, wheels, upgrades, life support and
    /// prefab accessories. The first ID match wins, 0 means not found, and vehicles themselves are
    /// not matched.
    /// </summary>
    public int GetItemPrice(int id)
    {
        foreach (var d in DepotMods)
        {
            if (d.ID == id)
            {
                return d.Price;
            }
        }

        foreach (var v in Vehicles)
        {
            foreach (var p in v.Paints)
            {
                if (p.ID == id)
                {
                    return p.Price;
                }
            }

            foreach (var p in v.Wheels)
            {
                if (p.ID == id)
                {
                    return p.Price;
                }
            }

            foreach (var p in v.Upgrades)
            {
                if (p.ID == id)
                {
                    return p.Price;
                }
            }

            foreach (var p in v.LifeSupportArray)
            {
                if (p.ID == id)
                {
                    return p.Price;
                }
            }

            // Accessories are read from the VehicleInputManager on the vehicle's prefab, not from
            // the vehicle properties.
            var vm = v.Prefab.GetComponent<VehicleInputManager>();

            foreach (var p in vm.Accessories)
            {
                if (p.ID == id)
                {
                    return p.Price;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Counts each vehicle whose unlock value fits the player's patients and whose price fits
    /// funds. Then, for owned vehicles only, it counts each item within that vehicle's own Patients
    /// count and funds. With funds 500, a vehicle priced 400 needing 5 patients counts when
    /// patients is 10.
    /// </summary>
    public int AvailableItemCount(int funds, int patients)
    {
        int c = 0;

        foreach (var v in Vehicles)
        {
            if (v.UnlockValue <= patients && v.Price <= funds)
            {
                ++c;
            }

            if (!v.Owned)
            {
                continue;
            }

            // Items are gated by the vehicle's Patients, not by the patients argument.
            foreach (var p in v.Paints)
            {
                if (p.UnlockValue <= v.Patients && p.Price <= funds)
                {
                    ++c;
                }
            }

            foreach (var p in v.Wheels)
            {
                if (p.UnlockValue <= v.Patients && p.Price <= funds)
                {
                    ++c;
                }
            }

            foreach (var p in v.Upgrades)
            {
                if (p.UnlockValue <= v.Patients && p.Price <= funds)
                {
                    ++c;
                }
            }

            foreach (var p in v.LifeSupportArray)
            {
                if (p.UnlockValue <= v.Patients && p.Price <= funds)
                {
                    ++c;
                }
            }

            var vm = v.Prefab.GetComponent<VehicleInputManager>();

            foreach (var p in vm.Accessories)
            {
                if (p.UnlockValue <= v.Patients && p.Price <= funds)
                {
                    ++c;
                }
            }
        }

        return c;
    }

    /// <summary>
    /// Uses the same search order as GetItemPrice but returns the matched object.
    /// </summary>
    public object GetItem(int id)
    {
        foreach (var d in DepotMods)
        {
            if (d.ID == id)
            {
                return d;
            }
        }

        foreach (var v in Vehicles)
        {
            foreach (var p in v.Paints)
            {
                if (p.ID == id)
                {
                    return p;
                }
            }

            foreach (var p in v.Wheels)
            {
                if (p.ID == id)
                {
                    return p;
                }
            }

            foreach (var p in v.Upgrades)
            {
                if (p.ID == id)
                {
                    return p;
                }
            }

            foreach (var p in v.LifeSupportArray)
            {
                if (p.ID == id)
                {
                    return p;
                }
            }

            var vm = v.Prefab.GetComponent<VehicleInputManager>();

            foreach (var p in vm.Accessories)
            {
                if (p.ID == id)
                {
                    return p;
                }
            }
        }

        // A miss returns the boxed int 0, not null, so callers must type-check the result.
        return 0;
    }

    /// <summary>
    /// Kept across scene loads. GameManager.GameData finds this object by the name _GameData_ and
    /// reuses it.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        Initialize();
    }
    
    /// <summary>
    /// Grants every vehicle and item whose IAPId equals id, so one ID can unlock several entries.
    /// Vehicles go through their Owned setter, other items straight onto the player's list.
    /// </summary>
    public void UnlockLocalIap(string id, LocalPlayer local)
    {
        foreach (var v in Vehicles)
        {
            if (v.IAPId == id)
            {
                v.Owned = true;
            }

            foreach (var p in v.Paints)
            {
                if (p.IAPId == id)
                {
                    local.AddItem(p.ID);
                }
            }

            foreach (var p in v.Upgrades)
            {
                if (p.IAPId == id)
                {
                    local.AddItem(p.ID);
                }
            }

            foreach (var p in v.Wheels)
            {
                if (p.IAPId == id)
                {
                    local.AddItem(p.ID);
                }
            }

            foreach (var p in v.LifeSupportArray)
            {
                if (p.IAPId == id)
                {
                    local.AddItem(p.ID);
                }
            }

            var vm = v.Prefab.GetComponent<VehicleInputManager>();

            foreach (var p in vm.Accessories)
            {
                if (p.IAPId == id)
                {
                    local.AddItem(p.ID);
                }
            }
        }
    }

    /// <summary>
    /// Same search as UnlockLocalIap, revoking instead of granting.
    /// </summary>
    public void LockLocalIap(string id, LocalPlayer local)
    {
        foreach (var v in Vehicles)
        {
            if (v.IAPId == id)
            {
                v.Owned = false;
            }

            foreach (var p in v.Paints)
            {
                if (p.IAPId == id)
                {
                    local.RemoveItem(p.ID);
                }
            }

            foreach (var p in v.Upgrades)
            {
                if (p.IAPId == id)
                {
                    local.RemoveItem(p.ID);
                }
            }

            foreach (var p in v.Wheels)
            {
                if (p.IAPId == id)
                {
                    local.RemoveItem(p.ID);
                }
            }

            foreach (var p in v.LifeSupportArray)
            {
                if (p.IAPId == id)
                {
                    local.RemoveItem(p.ID);
                }
            }

            var vm = v.Prefab.GetComponent<VehicleInputManager>();

            foreach (var p in vm.Accessories)
            {
                if (p.IAPId == id)
                {
                    local.RemoveItem(p.ID);
                }
            }
        }
    }
}
