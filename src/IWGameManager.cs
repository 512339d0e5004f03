#define PRO_VERSION

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class IWGameManager : CarGameManager
{
    public PlayerInput[] PlayerInput;
    public GearboxType TestGearbox = GearboxType.eAutomatic;
    public SSNotification Notification;

    protected float _gameStartTime = 0;
    protected Transform _spawnPoint = null;

    protected vp_Timer _fadeInTimer;
    protected vp_Timer _patientUpdateTimer;
    protected vp_Timer _resourceTimer;
    protected vp_Timer _bannerTimer;

    public int ResetTime = 24 * 60 * 60;    // 24h in seconds
    protected Dictionary<int, PatientObjectData> _expatients = new Dictionary<int, PatientObjectData>();
    protected Dictionary<string, BetterList<GameObject>> _objectCache = new Dictionary<string, BetterList<GameObject>>();
    protected BetterList<IWPatient> _loadedPatients = new BetterList<IWPatient>();

    protected GameMenuHelper _gmh = null;
    protected VehicleInputManager _vim = null;
    protected IWManager _iw;
    protected bool _iwready = false;
    protected int _depotItems = 0;

    protected APIManager _api = null;
    public APIManager Api
    {
        get
        {
            if(_api == null) { _api = APIManager.Instance; }
            return _api;
        }
    }

    public VehicleInputManager VIM
    {
        get
        {
            return _vim;
        }
    }

    protected PatientObjectData _emergency = null;
    protected IWDirection _activeCellEntry;
    protected bool _canunload;
    protected bool _enterHospitalBtn;
    protected bool _spawnNavigate = true;
    protected bool _checkFuel = true;
    protected Stats _stats;
    public Stats Stats
    {
        get
        {
            if(_stats == null) {
                _stats = global::LocalPlayer.Instance().ActiveProfile.AddStats();
                _stats.VehicleId = _local.VehicleID;
            }
            return _stats;
        }
    }

    protected bool _vehicleReady = false;

    protected override void Start()
    {
        base.Start();

        GameDataProperties gdp = GameData;
        gdp = null;

        _iw = IWManager.Instance;
        _api = Api;

        _gameStartTime = Time.time;

        // Gamepad or keyboard
        var joystickNames = Input.GetJoystickNames();
        if ( joystickNames.Length > 0 && joystickNames[0].Length > 0 ) {
            GameObject go = new GameObject("__gamepad__");
            go.hideFlags = HideFlags.HideAndDontSave;
            _gamepadInput = go.AddComponent<GamepadPlayerInput>();
            for (int i = 0; i < PlayerInput.Length; ++i) {
                PlayerInput pi = PlayerInput[i];
                pi.gameObject.SetActive(false);
            }
        }
        else {
            for (int i = 0; i < PlayerInput.Length; ++i) {
                PlayerInput pi = PlayerInput[i];
                pi.gameObject.SetActive( (int)_local.InputMode == i );
            }
        }
        
        if(_local.GameQuality != Quality.eLow) {
            MainCamera.farClipPlane = 260;
        } else {
            MainCamera.farClipPlane = GetLowQualityCameraFarClip();
            _iw.AssetQuality = 1;
        }

        PerfStats.ShowStats = Globals.ShowFPS;
        PerfStats.StatsLabel.gameObject.SetActive(Globals.ShowFPS);

        _gmh = GameMenuHelper.Instance;

        if(_gmh != null) {
            if(Globals.Beta) {
                _gmh.DevCompleteMission.onClick.Clear();
                _gmh.DevCompleteMission.onClick.Add(new EventDelegate(OnStartRain));
            }
            _gmh.DevCompleteMission.gameObject.SetActive(Globals.Beta);
            _gmh.Debug.gameObject.SetActive(Globals.Beta);
            _gmh.ExitButton.onClick.Add(new EventDelegate(OnExitButton));
            _gmh.QuitYes.onClick.Add(new EventDelegate(OnQuit_Yes));
            _gmh.QuitNo.onClick.Add(new EventDelegate(OnQuit_No));
            _gmh.DriverCamera.onClick.Add(new EventDelegate(ChangeCamera));
            _gmh.FuelBtn.onClick.Add(new EventDelegate(OnFuelStationBtn));
            _gmh.TollBtn.onClick.Add(new EventDelegate(OnTollGateBtn));
            _gmh.GPS.onClick.Add(new EventDelegate(OnOpenGPSBtn));
            _gmh.CruiseControl.onClick.Add(new EventDelegate(OnCruiseControl));
            _gmh.HelpButton.onClick.Add(new EventDelegate(OnHelp));
            _gmh.Wipers.onClick.Add(new EventDelegate(OnWipersButton));
            _gmh.Headlights.onClick.Add(new EventDelegate(ChangeHeadlights));
            _gmh.HeadlightBeam.onClick.Add(new EventDelegate(ChangeBeam));
            _gmh.MinimapBtn.onClick.Add(new EventDelegate(OnMinimap));
            _gmh.CarwashBtn.onClick.Add(new EventDelegate(OnCarwashBtn));
            _gmh.BeaconsBtn.onClick.Add(new EventDelegate(OnBeaconsBtn));
            _gmh.DepotBtn.onClick.Add(new EventDelegate(OnDepotBtn));
            _gmh.PatientBtn.onClick.Add(new EventDelegate(OnPatientBtn));
            _gmh.HospitalBtn.onClick.Add(new EventDelegate(OnHospitalButton));
        }
        UIHelper.Instance.Clear();

        UpdateFunds(0);

        OverlayManager.Instance.SetBlack();

        _iw.OnPathUpdated += OnIWPathUpdated;
        _iw.OnTargetReached += OnIWTargetReached;
        _iw.OnCellChanged += OnIWCellChanged;
        _iw.OnNextTarget += OnIWNextTarget;

        IWClimate.Instance.RainCallback += OnRainStateChanged;
        IWClimate.Instance.DayLength = 100001;
        IWClimate.Instance.SetTime(0.5f);
        IWClimate.Instance.enabled = false;

        if(GameData.PodData != null) {
            IDictionary dict = GameData.PodData;
            int now = SSTools.Seconds();
            if(dict.Contains("expatients")) {
                IList patients = dict["expatients"] as IList;
                foreach(object o in patients) {
                    IList p = o as IList;
                    int number = Convert.ToInt32(p[0]);
                    PatientObjectData data = GameData.GetPatientObjectDataNum(number);
                    data.Deserialize(p);

                    if(data.ResetTime > now) {
                        _expatients.Add(number, data);
                    }
                }
            }
        }
        GameData.PodData = null;

        if(_local.RealGameplay) {
            LocalTestVehicle = _local.VehicleID;
        }

        VehicleProperties vehicle = GameData.GetVehicle(LocalTestVehicle);
        if(_local.Patients == 0 && vehicle.InDepot && _expatients.Count == 0) {
            PatientObjectData pod = GameData.GetPatientObjectDataNum(146);
            pod.LastGPSDistance = 1;
            _emergency = pod;
            _spawnNavigate = true;
        } else {
            PatientObjectData pod = GetAvailablePatientData((EmergencyCategory)UnityEngine.Random.Range(1, 4));
            _emergency = pod;
            _spawnNavigate = true;
        }
        _inactiveTime = Time.time + 30;

        if(vehicle) {
            IWClimate.Instance.SetState(vehicle.Snow, vehicle.Outside);

            string map = _iw.SavePath;
            if(!string.IsNullOrEmpty(vehicle.WorldMap)) {
                map = "Assets/Maps/" + vehicle.WorldMap;
            }
            _iw.LoadWorld(map);
        }

        _depotItems = GameData.AvailableItemCount(_local.Funds, _local.Patients);

        // delayed resource update
        _resourceTimer = vp_Timer.In(10.0f, OnResourceTimer);
        UpdateLifeSupport(0, 1, true);

        AchievementManager.Instance.UnlockCallback = OnAchievementUnlocked;

        if(!_local.Traffic && TrafficSystem.Instance()) {
            DestroyImmediate(TrafficSystem.Instance().gameObject);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if(!_local.RealGameplay) {
            _local.VehicleID = LocalTestVehicle;
        }
    }

    #region Update
    protected override void Update()
    {
        base.Update();

        if(_iwready) {
            if(LocalTestVehicle != -1) {
                int vehicle = LocalTestVehicle;
                LocalTestVehicle = -1;
                SpawnLocalVehicle(vehicle);
            }
        }

        if(Input.GetKeyDown(KeyCode.Escape)) {
            if(_gmh.QuitConfirm.activeSelf) {
                OnQuit_No();
            } else {
                ShowQuitConfirm();
            }
        }

        if(!_iwready) {
            _iwready = IWManager.Instance.IsReady();

            if(_iwready) {
                OnIWReady();
            } else if(IWMinimap.Instance != null) {
                OverlayManager.Instance.SetText("Preparing..." + IWMinimap.Instance.Progress + "%");
            }
        }

        if(_checkFuel) {
            if(_vim && _vim.GetFuelLevel() == 0 && Mathf.Abs(_vim.Velocity) < 0.1f && !OverlayManager.Instance.IsPlaying()) {
                _checkFuel = false;

                MessageManager.Instance.AddMessage("You have no fuel, call for help!", "Info", () => { OnHelp(); });
            }
        }

        if(_vehicleReady && _spawnNavigate) {
            _spawnNavigate = false;

            if(_emergency.LastGPSDistance == 0) {
                OnNavigateToEmergency(_emergency);
            } else {
                _emergency.MaxLifeSupport = 40;
                _emergency.LifeSupport = _emergency.MaxLifeSupport;
                UpdateLifeSupport(_emergency.LifeSupport, _emergency.MaxLifeSupport, true);
                SetTravelingDistance(1);

                IWHospitalCell cell = IWPlayer.Instance.Cell as IWHospitalCell;
                if(cell) {
                    cell.ShowDepotExitDirection(IWDirection.IWSouth);
                }
            }
        }

        if(_emergency == null) {
            if(_inactiveTime < Time.time) {
                _inactiveTime = Time.time + 30.0f + 5.0f;
                // Simulate button click to add attention on idle
                var tween = _gmh.GPS.GetComponent<TweenColor>();
                tween.style = UITweener.Style.PingPong;
                tween.PlayForward();
                _notificationTime = Time.time + 5.0f;
            }
        } else {
            _inactiveTime = Time.time + 30.0f;
        }
        if(_notificationTime > 0 && _notificationTime < Time.time) {
            _notificationTime = 0;
            var tween = _gmh.GPS.GetComponent<TweenColor>();
            tween.ResetToBeginning();
            tween.Sample(0, true);
            tween.enabled = false;
        }

        if(_emergency != null) {
            UpdateLifeSupport(_emergency.LifeSupport, _emergency.MaxLifeSupport);
        }

        if(_canunload && _vim.Velocity < 1) {
            _canunload = false;

            ActivatePatientInHospital();
        }

        TickResourceUpdates();
    }

    private float _inactiveTime;
    private float _notificationTime;

    private void OnIWReady()
    {
        PrepareGameplay();

        if(_local.Traffic && TrafficSystem.Instance() != null) {
            TrafficSystem.Instance().SetCustomSafeCheck(IsSafeForTraffic);   // keep traffic waypoints clear around patients
            TrafficSystem.Instance().Resume();
        }

        OverlayManager.Instance.SetText(string.Empty);

        float time = _local.TimeOfDay + (Time.realtimeSinceStartup - _local.TimeStart) / _local.DayLength;
        time -= Mathf.FloorToInt(time);
        IWClimate.Instance.CanRain = (_local.RainMode == 0);
        IWClimate.Instance.DayLength = (_local.DayNightType == 0) ? _local.DayLength : 100001;
        if(_local.DayNightType == 0) {
            IWClimate.Instance.SetTime(time);
        } else if(_local.DayNightType == 1) {
            IWClimate.Instance.SetTime(0.5f);
        } else if(_local.DayNightType == 2) {
            IWClimate.Instance.SetTime(0.0f);
        } else {
            IWClimate.Instance.SetTime(time);
        }

        IWClimate.Instance.enabled = true;

        _fadeInTimer = vp_Timer.In(1, () => {
            OverlayManager.Instance.DoFadeIn(OnInitialFadeIn);
        });
    }
    #endregion

    #region Cached objects
    public GameObject CreateCacheObject(string key, GameObject prefab, Vector3 pos, Quaternion rot)
    {
        if(!_objectCache.ContainsKey(key)) {
            _objectCache.Add(key, new BetterList<GameObject>());
        }

        var queue = _objectCache[key];
        if(queue.Count == 0) {
            queue.Add(Instantiate(prefab, pos, rot));
        }

        GameObject go = queue.Pop();
        go.transform.position = pos;
        go.transform.rotation = rot;
        go.SetActive(true);

        return go;
    }

    public void ReleaseCacheObject(string key, GameObject obj)
    {
        if(obj == null) { return; }

        obj.SetActive(false);
        obj.transform.parent = null;
        if(!_objectCache.ContainsKey(key)) {
            _objectCache.Add(key, new BetterList<GameObject>());
        }
        _objectCache[key].Add(obj);
    }
    #endregion

    #region IWManager handling
    private void OnIWCellChanged(object arg)
    {
        object[] args = arg as object[];
        IWCell cell = args[0] as IWCell;
        TrafficWaypoint entry = args[1] as TrafficWaypoint;
        string key = cell.GetKey();

        VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
        if(cell.IsExit(IWDirection.IWEast) && cell.IsEastEntry(entry)) {
            _activeCellEntry = IWDirection.IWEast;
            vehicle.SpawnCell = key + " " + IWDirection.IWEast.ToString();
        } else if(cell.IsExit(IWDirection.IWWest) && cell.IsWestEntry(entry)) {
            _activeCellEntry = IWDirection.IWWest;
            vehicle.SpawnCell = key + " " + IWDirection.IWWest.ToString();
        } else if(cell.IsExit(IWDirection.IWNorth) && cell.IsNorthEntry(entry)) {
            _activeCellEntry = IWDirection.IWNorth;
            vehicle.SpawnCell = key + " " + IWDirection.IWNorth.ToString();
        } else if(cell.IsExit(IWDirection.IWSouth) && cell.IsSouthEntry(entry)) {
            _activeCellEntry = IWDirection.IWSouth;
            vehicle.SpawnCell = key + " " + IWDirection.IWSouth.ToString();
        }

        if(_iw.Cells[cell.GetKey()].sublevel != null) {
            key += " - " + _iw.Cells[cell.GetKey()].sublevel.Name;
        }
        GameMenuHelper.Instance.Debug.text = key;

        if(!_vehicleReady)
            _vehicleReady = true;
    }

    private void OnIWPathUpdated(object arg)
    {
        IWManager.IWRouteData rd = arg as IWManager.IWRouteData;
        if(rd != null) {
            SetTravelingDistance(rd.path.Count - rd.pathidx - 1);
        }
    }

    private void OnIWTargetReached(object arg)
    {
        object[] args = arg as object[];
        IWDestination dest = args[0] as IWDestination;

        #if PRO_VERSION
        IWManager.IWRouteData rd = args[1] as IWManager.IWRouteData;

        IWFuelStation fs = dest.Asset as IWFuelStation;
        if(fs != null) {
            IWFuelStationCell sc = fs.GetComponentInParent<IWFuelStationCell>();
            if(sc && rd != null && rd.path.Count > 0) {
                IWDirection dir = rd.path[rd.path.Count - 1].entry;
                sc.ResetDirectionArrows();
                sc.ShowFuelEntryDirection(dir);
            }
        } else {
            IWHospital hs = dest.Asset as IWHospital;
            if(hs != null) {
                IWHospitalCell hc = hs.GetComponentInParent<IWHospitalCell>();
                if(hc != null && rd != null && rd.path.Count > 0) {
                    IWDirection dir = rd.path[rd.path.Count - 1].entry;
                    hc.ResetDirectionArrows();
                    hc.ShowDepotEntryDirection(dir);
                }
            }
        }
        #endif
        GameMenuHelper.Instance.RouteDistance.gameObject.SetActive(false);
    }

    private void OnIWNextTarget(object arg)
    {
        object[] args = arg as object[];
        IWDestination dest = args[0] as IWDestination;
        IWManager.IWRouteData rd = args[1] as IWManager.IWRouteData;

        IWHospital hs = dest.Asset as IWHospital;
        if(hs != null) {
            IWHospitalCell hc = hs.GetComponentInParent<IWHospitalCell>();
            if(hc != null && rd != null && rd.path.Count > 0) {
                IWDirection dir = rd.path[rd.path.Count - 1].entry;
                hc.ResetDirectionArrows();
                hc.ShowDepotEntryDirection(dir);
            }
        }

        IWFuelStation fs = dest.Asset as IWFuelStation;
        if(fs != null) {
            IWFuelStationCell sc = fs.GetComponentInParent<IWFuelStationCell>();
            if(sc && rd != null && rd.path.Count > 0) {
                IWDirection dir = rd.path[rd.path.Count - 1].entry;
                sc.ResetDirectionArrows();
                sc.ShowFuelEntryDirection(dir);
            }
        }
    }
    #endregion

    protected void PrepareGameplay()
    {
        _spawnPoint = GetSpawnPoint(LocalTestVehicle);
    }

    #region Quality
    protected override float GetLowQualityCameraFarClip()
    {
        return 125;
    }
    #endregion

    #region Resource updates
    public void UpdateFunds(int change)
    {
        if(_resourcesFunds && _currentResourceUpdate == null) {
            DoUpdateFunds(change);
        } else {
            UpdateResources(true, () => { DoUpdateFunds(change); });
        }
    }

    public void DoUpdateFunds(int change)
    {
        _local.Funds += change;
        _gmh.Funds.text = _local.Funds.ToString();
        var tween = _gmh.Funds.GetComponent<TweenScale>();
        tween.ResetToBeginning();
        tween.PlayForward();
    }
    #endregion

    #region Initial gameplay
    private void OnInitialFadeIn()
    {
        if(_local.IsAds() && !APIManager.Instance.Booster) {
            _local.Ads.ShowBanner(true);
        }
        PlayerInput[(int)_local.InputMode].Initialize();
        UIHelper.Instance.Add(_gmh.DevCompleteMission);
        UIHelper.Instance.Add(_gmh.ExitButton);
        UIHelper.Instance.Add(_gmh.QuitYes);
        UIHelper.Instance.Add(_gmh.QuitNo);
        UIHelper.Instance.Add(_gmh.DriverCamera);
        UIHelper.Instance.Add(_gmh.FuelBtn);
        UIHelper.Instance.Add(_gmh.TollBtn);
        UIHelper.Instance.Add(_gmh.GPS);
        UIHelper.Instance.Add(_gmh.CruiseControl);
        UIHelper.Instance.Add(_gmh.HelpButton);
        UIHelper.Instance.Add(_gmh.Wipers);
        UIHelper.Instance.Add(_gmh.Headlights);
        UIHelper.Instance.Add(_gmh.HeadlightBeam);
        UIHelper.Instance.Add(_gmh.MinimapBtn);
        UIHelper.Instance.Add(_gmh.CarwashBtn);
        UIHelper.Instance.Add(_gmh.BeaconsBtn);
        UIHelper.Instance.Add(_gmh.DepotBtn);
        UIHelper.Instance.Add(_gmh.PatientBtn);
        UIHelper.Instance.Add(_gmh.HospitalBtn);

        OnPatientUpdate();
    }

    public void OnExitButton()
    {
        ShowQuitConfirm();
    }

    protected void ShowQuitConfirm()
    {
        _gmh.QuitConfirm.SetActive(true);
        Time.timeScale = 0;
        AudioListener.pause = true;
    }

    public void OnQuit_Yes()
    {
        _vim.GetComponent<Rigidbody>().isKinematic = true;

        VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
        vehicle.InDepot = false;

        StartExit();
    }

    private void StartExit()
    {
        if(_local.IsAds()) { _local.Ads.ShowBanner(false); }
        Stats.PlayTime = Mathf.RoundToInt(Time.time - _gameStartTime);
        Stats.Distance += _vim.TravelDistance;
        Stats.Fuel += _vim.GetFuelConsumed();

        _local.LoadAdOnLevelLoad = true;

        _gmh.QuitConfirm.SetActive(false);
        Time.timeScale = 1;
        AudioListener.pause = false;

        OverlayManager.Instance.DoFadeOut(StartLevelLoad);
    }

    public void OnQuit_No()
    {
        _gmh.QuitConfirm.SetActive(false);
        Time.timeScale = 1;
        AudioListener.pause = false;
    }

    public void OnQuitApp()
    {
        if(_local.IsAds()) { _local.Ads.ShowBanner(false); }

        _gmh.QuitConfirm.SetActive(false);

        VehicleInputManager vim = _vim;
        if(vim != null) {
            _local.DriveCam = vim.ActiveCamera;
            VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
            vehicle.Fuel = vim.GetFuelLevel();
        }

        _local.Save(GameData);

        OverlayManager.Instance.DoCycle(() => { Application.Quit(); }, null);
    }

    public override void OnAutoLowQuality()
    {
        base.OnAutoLowQuality();

        _iw.AssetQuality = 1;

        TrafficSystem ts = TrafficSystem.Instance();
        if(ts) {
            ts.Suspend();
            ts.Clear();
            DestroyImmediate(ts.gameObject);
        }
    }

    private void StartLevelLoad()
    {
        #if PRO_VERSION
        if(_vim != null) {
            VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
            if(!vehicle.InDepot) {
                RaycastHit hit;
                bool success = Physics.Raycast(_vim.transform.position, -Vector3.up, out hit, 20.0f, 4096);
                if(success) {
                    IWCell cell = hit.collider.GetComponentInParent<IWCell>();

                    UpdateWorldOrigin(cell);
                    vehicle.State = _vim.SerializeState();

                    if(cell != null && !string.IsNullOrEmpty(vehicle.SpawnCell)
                        && !vehicle.SpawnCell.StartsWith(cell.GetKey())) {
                        vehicle.SpawnCell = cell.GetKey();
                    }
                } else {
                    vehicle.State = new Dictionary<string, object>();
                }
            } else {
                vehicle.State = new Dictionary<string, object>();
            }
            _local.DriveCam = _vim.ActiveCamera;
            vehicle.SetClimate(IWClimate.Instance.Snow, IWClimate.Instance.Outside);

            vehicle.WorldMap = _iw.MapName;
            vehicle.Fuel = _vim.GetFuelLevel();

            vehicle.Mileage += Stats.Distance;
            vehicle.Dirt = _vim.Dirt;
        }

        Dictionary<string, object> pd = new Dictionary<string, object>();
        List<object> expatients = new List<object>();
        int now = SSTools.Seconds();
        foreach(var data in _expatients.Values) {
            if(data.ResetTime > now) {
                expatients.Add(data.Serialize());
            }
        }
        pd.Add("expatients", expatients);
        GameData.PodData = pd;

        _local.Save(GameData);

        Globals.NextLevelName = "menu";
        UnityEngine.SceneManagement.SceneManager.LoadScene("LevelLoader");
        #endif
    }
	#endregion

	#region Gameplay
    protected override Transform GetSpawnPoint(int vehicleid)
    {
        string spawn = null;
        Vector3 worldOffset = Vector3.zero;

        string cellId;
        IWDirection entry;

        VehicleProperties vehicle = GameData.GetVehicle(vehicleid);
        if(vehicle.InDepot) {
            spawn = _local.Spawn;
        } else {
            spawn = vehicle.SpawnCell;
        }

        if(string.IsNullOrEmpty(spawn)) {
            vehicle.SpawnCell = _local.Spawn;
            spawn = vehicle.SpawnCell;
        }

        if(ParseSpawn(spawn, out cellId, out entry)) {
            _activeCellEntry = entry;	// use spawn entry for immediate vehicle direction arrows
            worldOffset = IWManager.Instance.InitializeSpawn(cellId, entry);
        } else {
            worldOffset = IWManager.Instance.InitializeSpawn("0_0", 0);
        }

        if(worldOffset != Vector3.zero) {
            IWMinimap.Instance.SetMapShift(worldOffset);
        }

        if(vehicle.InDepot) {
            // Speed up depot spawns just pick first spawn point
            IWHospitalCell hc = _iw.Cells[cellId].cell as IWHospitalCell;
            if(hc) {
                for(int i = 0; i < hc.Assets.Count; ++i) {
                    IWHospital hs = hc.Assets[i] as IWHospital;
                    if(hs) { return hs.Spawn; }
                }
            }
        }

        return IWManager.Instance.SpawnPoint;
    }

    protected bool ParseSpawn(string spawn, out string cell, out IWDirection entry)
    {
        cell = null;
        entry = (IWDirection)0;
        if(!string.IsNullOrEmpty(spawn)) {
            // Some strings actually contain 'position' info not only the 'entry'
            // strip it like this: 13_44 IWWest 1 13 44 (east, west, north, south)
            string[] vals = spawn.Split(new char[]{ ' ' });
            cell = vals[0];
            if(vals.Length > 1) {
                if(vals[1].IndexOf("East") >= 0) {
                    entry = IWDirection.IWEast;
                } else if(vals[1].IndexOf("West") >= 0) {
                    entry = IWDirection.IWWest;
                } else if(vals[1].IndexOf("North") >= 0) {
                    entry = IWDirection.IWNorth;
                } else if(vals[1].IndexOf("South") >= 0) {
                    entry = IWDirection.IWSouth;
                }
            }
            return true;
        }
        return false;
    }

    protected override void SpawnLocalVehicle(int vehicleID)
    {
        base.SpawnLocalVehicle(vehicleID);

        IWPlayer player = NGUITools.AddMissingComponent<IWPlayer>(_localVehicle);

        _vim = _localVehicle.GetComponent<VehicleInputManager>();

        GameMenuHelper gmh = GameMenuHelper.Instance;
        gmh.CameraName.text = string.Format("{0}", _local.DriveCam + 1);

        PlayerInput pi = IsGamepad() ? _gamepadInput : PlayerInput[(int)_local.InputMode];
        GearboxType type = _local.Gearbox;
        if(!_local.RealGameplay) {
            type = TestGearbox;
        }
        VehicleProperties vehicle = GameData.GetVehicle(vehicleID);
        if(vehicle.InDepot) {
            vehicle.State = new Dictionary<string, object>();
        }
        _vim.DeserializeState(vehicle.State);
        _vim.Initialize(vehicle, pi, _local.DriveCam, (int)type);
        _iw.InitializePlayer(player);

        _vim.Waypoint = player.Waypoint;

        if(IWClimate.Instance.Night) {
            ChangeHeadlights();
        }
    }

    private bool FilterLightCargoCenters(object arg)
    {
        IWAssetData iwad = arg as IWAssetData;
        if(iwad != null) {
            IDictionary d = iwad.custom as IDictionary;
            if(d != null && d.Contains("CargoCenter")) {
                IList vals = d["CargoCenter"] as IList;
                if(vals.Count > 3) {
                    int ccgw = System.Convert.ToInt32(vals[2]);
                    return ccgw == 1;
                }
            }
        }
        return false;
    }
    #endregion

    public void ChangeCamera()
    {
        if(_vim) {
            int camera = _vim.ChangeCamera();

            GameMenuHelper gmh = GameMenuHelper.Instance;
            gmh.CameraName.text = string.Format("{0}", camera + 1);
        }
    }

    public void UpdateUICamera()
    {
        GameMenuHelper gmh = GameMenuHelper.Instance;
        gmh.CameraName.text = string.Format("{0}", _vim.GetActiveCamera() + 1);
    }

    public void ChangeHeadlights()
    {
        if(_localVehicle) {
            bool active = _vim.ChangeHeadlights();

            if(active) {
                GameMenuHelper gmh = GameMenuHelper.Instance;
                gmh.Headlights.defaultColor = Color.green;

                _gmh.HeadlightBeam.gameObject.SetActive(true);
            } else {
                GameMenuHelper gmh = GameMenuHelper.Instance;
                gmh.Headlights.defaultColor = Color.white;

                _gmh.HeadlightBeam.gameObject.SetActive(false);
            }
        }
    }

    public void ChangeBeam()
    {
        if(!_vim) { return; }

        int beam = _vim.ChangeBeam();
        WidgetHelper wh = _gmh.HeadlightBeam.GetComponent<WidgetHelper>();
        (wh.Widgets[0] as UILabel).text = (beam == 0) ? "LOW" : "HIGH";
    }

    public void ShowDriverCamera(bool show)
    {
        GameMenuHelper.Instance.CameraName.cachedTransform.parent.parent.gameObject.SetActive(show);
    }

    public override TrafficWaypoint GetPlayerVehicleWaypoint()
    {
        if(_vim) {
            return _vim.Waypoint;
        }

        return null;
    }

    private void UpdateWorldOrigin(IWCell c = null)
    {
        if(c == null) {
            c = IWPlayer.Instance.Cell;
        }

        if(c == null) { return; }

        Vector3 worldOffset = _iw.SetWorldOrigin(c.X, c.Y);
        if(worldOffset != Vector3.zero) {
            TrafficSystem ts = TrafficSystem.Instance();
            if(ts != null) {
                ts.Clear();
            }
            _vim.transform.position += worldOffset;
            _vim.ResetDistancePosition();
            if(MainCamera.transform.parent == null) {
                MainCamera.transform.position += worldOffset;
            }
            IWMinimap.Instance.SetMapShift(worldOffset);
            _vim.OnMapShift(worldOffset);
        }
    }

    private void NavigateToJobDestination(string destination)
    {
        int i = destination.IndexOf("_");
        int x = Convert.ToInt32(destination.Substring(0, i));
        int y = Convert.ToInt32(destination.Substring(i + 1));

        IWManager.IWRouteData rd = _iw.FindRouteToTarget(x, y,
            IWDirection.IWNorth | IWDirection.IWSouth | IWDirection.IWWest | IWDirection.IWEast,
            IWDestinationType.IWDestination3, IWPlayer.Instance.Cell);

        if(rd != null && rd.path.Count > 0) {
            _iw.HideDirectionArrows();
            ShowStartDirectionArrows(rd);
            SetTravelingDistance(rd.path.Count - 1);
            _spawnNavigate = false;
        }
    }

    private void SetTravelingDistance(int cells)
    {
        if(cells >= 0) {
            _gmh.RouteDistance.text = cells + "km";
            var tween = _gmh.RouteDistance.GetComponent<TweenScale>();
            if(tween != null) {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
        _gmh.RouteDistance.gameObject.SetActive(cells >= 0);
    }
    #region Server communication
    public void BuyFuel(bool funds, int amount)
    {
        Dictionary<string, object> pars = new Dictionary<string, object>();
        pars.Add("id", _local.ActiveProfile.ID);
        pars.Add("vehicleid", _local.VehicleID);
        pars.Add("funds", funds);
        pars.Add("amount", amount);
        Api.SendRequest("/buyfuel/", pars, OnBuyFuelComplete);
    }

    private void OnBuyFuelComplete(APIResponse r)
    {
        if(r.IsResponseSuccess()) {
			int funds = SSTools.GetDictInt("funds", r.Dict);
			int amount = SSTools.GetDictInt("amount", r.Dict);
			UpdateFunds(funds - _local.Funds);
			_vim.AddFuel(amount / 1000.0f);
			AchievementManager.Instance.Report("fill_fuel", true);
			Notification.Add("Fuel added!");
			AchievementManager.Instance.Report("fuel", true);
		} else if(r.Error == "errNoFunds") {
            Notification.Add("Not enough money!");
        } else {
            HandleResponseError(r);
        }
    }

    private void HandleResponseError(APIResponse r)
    {
        if(r.Error == "errNoProfile" ||
            r.Error == "errNoProfileLoaded" ||
            r.Error == "errToken") {
                MessageManager.Instance.AddMessage("Your session has expired!\nLet's restart the game.", "Error", RestartGameCallback);
            } else if(r.Error == "HTTP Error") {
            APIRequest req = r.Request;
            MessageManager.Instance.AddMessage("Please check your Internet connection!", "Error", () => { _api.SendRequest(req.Url, req.Data, r.Callback, r.Context); }, "Retry");
        } else {
            Notification.Add(r.Error);
        }
    }

    private void RestartGameCallback()
    {
        _local.Token = string.Empty;
        OnQuit_Yes();
    }

    private void OnOpenGPSBtn()
    {
        TrafficWaypoint wp = IWPlayer.Instance.Waypoint;
        List<PatientObjectData> available = new List<PatientObjectData>();
        PatientObjectData pod = GetAvailablePatientData(EmergencyCategory.eSimple);
        if(pod != null) {
            IWManager.IWRouteData rd = _iw.FindRouteToCell(pod.X, pod.Y, (IWDirection)pod.AccessFrom, wp, IWDestinationType.IWDestination1, false);
            if(rd.path != null) {
                pod.LastGPSDistance = rd.path.Count - 1;
                available.Add(pod);
            }
        }
        for(int i = 1; i <= 3; ++i) {
            pod = GetAvailablePatientData((EmergencyCategory)i);
            if(pod != null) {
                IWManager.IWRouteData rd = _iw.FindRouteToCell(pod.X, pod.Y, (IWDirection)pod.AccessFrom, wp, IWDestinationType.IWDestination1, false);
                if(rd.path != null) {
                    pod.LastGPSDistance = rd.path.Count - 1;
                    available.Add(pod);
                }
            }
        }
        _gmh.SimpleGPS.Show(available.ToArray(), 
            GameData.AvailableItemCount(_local.Funds, _local.Patients) - _depotItems);
    }

    public void OnNavigateToFuel()
    {
        IWPlayer player = IWPlayer.Instance;
        IWManager.IWRouteData[] routes = _iw.FindDestinationRoute(player.Cell, player.Waypoint, IWDestinationType.IWDestination4, 1, null, null);
        if(routes != null && routes.Length > 0 && routes[0].path != null) {
            _spawnNavigate = false;
            _iw.SetRoute(routes[0]);
            ShowStartDirectionArrows(routes[0]);
            SetTravelingDistance(routes[0].path.Count - 1);
        } else {
            Notification.Add("Unable to find path to fuel station!");
        }
    }

    public void OnNavigateToEmergency(PatientObjectData pod)
    {
        _emergency = pod;

        IWManager.IWRouteData rd = _iw.FindRouteToCell(pod.X, pod.Y, (IWDirection)pod.AccessFrom, IWPlayer.Instance.Waypoint, IWDestinationType.IWDestination1, true);
        if(rd != null && rd.path != null) {
            pod.LastGPSDistance = rd.path.Count - 1;
            // Compute max-time -> short distance = less time
            _emergency.MaxLifeSupport = 15 + pod.LastGPSDistance * (11 - pod.Category);
            _emergency.LifeSupport = _emergency.MaxLifeSupport;
            UpdateLifeSupport(_emergency.LifeSupport, _emergency.MaxLifeSupport, true);
            _iw.HideDirectionArrows();
            ShowStartDirectionArrows(rd);
            SetTravelingDistance(rd.path.Count - 1);
        } else {
            Notification.Add("Unable to find patient!");
        }
    }

    public void OnNavigateToDepot()
    {
        IWPlayer player = IWPlayer.Instance;
        _iw.HideDirectionArrows();
        IWManager.IWRouteData[] routes = _iw.FindDestinationRoute(player.Cell, player.Waypoint, IWDestinationType.IWDestination3, 1, null, null);
        if(routes != null && routes.Length > 0 && routes[0].path != null) {
            _spawnNavigate = false;
            _iw.SetRoute(routes[0]);
            ShowStartDirectionArrows(routes[0]);
            SetTravelingDistance(routes[0].path.Count - 1);
            #if PRO_VERSION
            if(_emergency != null) {
                Notification.Add("Hurry back to hospital!");
            }
            #endif
        } else {
            Notification.Add("Unable to find path to hospital!");
        }
    }

    private void ShowStartDirectionArrows(IWManager.IWRouteData rd)
    {
        if(rd.path.Count == 0) { return; }

        IWCell c = IWPlayer.Instance.Cell;
        IWFuelStationCell fc = c as IWFuelStationCell;

        IWDirection dir = rd.path[0].exit;
        if(fc && rd.type == IWDestinationType.IWDestination4) {
            fc.ResetDirectionArrows();
            fc.ShowFuelEntryDirection(_activeCellEntry);
        } else {
            IWHospitalCell hc = c as IWHospitalCell;
            if(hc) {
                if(rd.type == IWDestinationType.IWDestination3) {
                    hc.ResetDirectionArrows();
                    hc.ShowDepotEntryDirection(_activeCellEntry);
                } else if(rd.type == IWDestinationType.IWDestination1 ||
                    rd.type == IWDestinationType.IWDestination4) {
                    hc.ResetDirectionArrows();
                    hc.ShowDepotExitDirection(dir);

                    if(rd.path.Count > 1) {
                        IWManager.IWPathData pd = rd.path[1];
                        if(dir == IWDirection.IWNorth) {
                            IWCell nc = hc.North;
                            if(nc != null && _iw.IsCellVisible(nc.GetKey())) {
                                nc.ShowDirectionArrow(pd.entry, pd.exit);
                            }
                        } else if(dir == IWDirection.IWSouth) {
                            IWCell nc = hc.South;
                            if(nc != null && _iw.IsCellVisible(nc.GetKey())) {
                                nc.ShowDirectionArrow(pd.entry, pd.exit);
                            }
                        } else if(dir == IWDirection.IWWest) {
                            IWCell nc = hc.West;
                            if(nc != null && _iw.IsCellVisible(nc.GetKey())) {
                                nc.ShowDirectionArrow(pd.entry, pd.exit);
                            }
                        } else if(dir == IWDirection.IWEast) {
                            IWCell nc = hc.East;
                            if(nc != null && _iw.IsCellVisible(nc.GetKey())) {
                                nc.ShowDirectionArrow(pd.entry, pd.exit);
                            }
                        }
                    }
                } else {
                    c.ShowDirectionArrow(_activeCellEntry, dir);
                }
            } else {
                c.ShowDirectionArrow(_activeCellEntry, dir);
            }
        }
    }

    private void OnMinimap()
    {
        if(!_iwready) { return; }

        IWMinimap mm = IWMinimap.Instance;
        mm.Show(!mm.IsVisible());

        _gmh.MinimapBtn.defaultColor = (mm.IsVisible()) ? Color.blue : Color.white;
    }

    public void SuspendNPCs()
    {
        if(IWPlayer.Instance) {
            IWPlayer player = IWPlayer.Instance;
            if(player.Cell != null) {
                player.Cell.SuspendNPCs();
            }
        }
    }

    public void ResumeNPCs()
    {
        if(IWPlayer.Instance) {
            IWPlayer player = IWPlayer.Instance;
            if(player.Cell != null) {
                player.Cell.ResumeNPCs();
            }
        }
    }

    public override void OnFuelStation(bool entered)
    {
        Drivetrain dt = _localVehicle.GetComponent<Drivetrain>();
        if(dt.fuelTanks.Length > 0) {
            _gmh.FuelBtn.gameObject.SetActive(entered);
        }
    }

    IWTollGate _iwTollGate;
    public override void OnTollGate(bool entered, IWTollGate tg)
    {
        _gmh.TollBtn.gameObject.SetActive(entered);

        _iwTollGate = tg;
    }

    public void OnTollGateBtn()
    {
        Drivetrain dt = _localVehicle.GetComponent<Drivetrain>();
        if(dt.velo > 1) {
            Notification.Add("You have to Stop!");
            return;
        }

        _vim.CameraScript.enabled = false;

        OverlayManager.Instance.DoCycle(() => {
            UpdateWorldOrigin();
            _gmh.Toll.Show(_local.AdValue, _iwTollGate,
                _local.Ads.IsRewardedVideoReady(), OnBuyTollCallback, OnAdsTollCallback, OnCancelTollCallback);
        }, null);
    }

    private void OnBuyTollCallback()
    {
        _vim.CameraScript.enabled = true;
        Dictionary<string, object> pars = new Dictionary<string, object>();
        pars.Add("id", _local.ActiveProfile.ID);
        pars.Add("token", _local.Token);
        pars.Add("amount", _local.AdValue * _iwTollGate.PriceInAdValue);
        _api.SendRequest("/pay/", pars, OnPayTollCompleted);
    }

    private void OnAdsTollCallback()
    {
        _vim.CameraScript.enabled = true;
        _local.Ads.ShowRewardedVideo(() => {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("id", _local.ActiveProfile.ID);
            pars.Add("token", _local.Token);
            pars.Add("consume", true);
            _api.SendRequest("/ad/", pars, OnAdTollCompleted);
        });
    }

    private void OnAdTollCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess()) {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            if(_iwTollGate) {
                _iwTollGate.Open();
                _gmh.TollBtn.gameObject.SetActive(false);

                if(_iwTollGate.Ferry) {
                    ActivateFerry();
                }
            }
        } else {
            HandleResponseError(r);
        }
    }

    private void OnCancelTollCallback()
    {
        _vim.CameraScript.enabled = true;
    }

    private void OnPayTollCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess()) {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            UpdateFunds(SSTools.GetDictInt("funds", r.Dict) - _local.Funds);
            if(_iwTollGate) {
                _iwTollGate.Open();
                _gmh.TollBtn.gameObject.SetActive(false);

                if(_iwTollGate.Ferry) {
                    ActivateFerry();
                }
            }
        } else if(r.Error == "errNoFunds") {
            Notification.Add("Not enough money!");
        } else {
            HandleResponseError(r);
        }
    }

    private void ActivateFerry()
    {
        IWCell cell = IWPlayer.Instance.Cell;
        if(cell != null) {
            foreach(IWAsset asset in cell.Assets) {
            }
        }

        VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
        vehicle.Ticket = true;
    }

    public void OnFuelStationBtn()
    {
        Drivetrain dt = _localVehicle.GetComponent<Drivetrain>();
        if(dt.velo > 1) {
            Notification.Add("You have to Stop!");
            return;
        }
        // Stop navigating when arriving at fuel station
        if(_iw.RouteTarget != null && _iw.RouteTarget.type == IWDestinationType.IWDestination4) {
            _iw.ClearRoute();
            _iw.HideDirectionArrows();
        }

        if(dt.fuelTanks.Length > 0) {
            _vim.CameraScript.enabled = false;

            FuelTank ft = dt.fuelTanks[0];
            OverlayManager.Instance.DoCycle(() => {
                UpdateWorldOrigin();
                _gmh.BuyFuel.Show(ft.tankCapacity, ft.currentFuel, _local.FuelPrice, _local.AdValue, _local.Ads.IsRewardedVideoReady(),
                    OnBuyFuelCallback, OnAdsFuelCallback, OnCancelFuelCallback);
            }, null);
        }
    }

    private void OnBuyFuelCallback(object args)
    {
        _vim.CameraScript.enabled = true;
        BuyFuel(true, (int)args);
    }

    private void OnAdsFuelCallback(object args)
    {
        _vim.CameraScript.enabled = true;
        _local.Ads.ShowRewardedVideo(() => {
            BuyFuel(false, (int)args);
        });
    }

    private void OnCancelFuelCallback()
    {
        _vim.CameraScript.enabled = true;
    }

    private void CruiseCallaback(object arg)
    {
        bool active = (bool)arg;
        _gmh.CruiseControl.defaultColor = (active) ? Color.blue : Color.white;
    }

    public void OnCruiseControl()
    {
        if(_localVehicle == null)
            return;

        _vim.SetCruiseControl(CruiseCallaback);
    }

    public void OnHelp()
    {
        OverlayManager.Instance.DoCycle(() => {
            _gmh.QuitConfirm.SetActive(false);
            VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
            // store save player on the ground:
            bool isRaycast = Physics.Raycast(_vim.transform.position, -Vector3.up, 20.0f, 4096);
            UpdateWorldOrigin();
            if(isRaycast) {
                vehicle.State = _vim.SerializeState();
            } else {
                vehicle.State = new Dictionary<string, object>();
            }
            _gmh.Help.Show(_local.AdValue, _local.Ads.IsRewardedVideoReady(), OnHelpPay, OnHelpAd, OnHelpCancel);
        }, null);
    }

    private void OnHelpPay()
    {
        _vim.CameraScript.enabled = true;
        Dictionary<string, object> pars = new Dictionary<string, object>();
        pars.Add("id", _local.ActiveProfile.ID);
        pars.Add("token", _local.Token);
        pars.Add("amount", _local.AdValue);
        _api.SendRequest("/pay/", pars, OnHelpPayCompleted);
    }

    private void OnHelpPayCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess()) {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            OverlayManager.Instance.DoCycle(() => {
                if(_checkFuel) {
                    HelpResetVehicle();
                    _vim.AddFuel(20);
                } else {
                    _vim.AddFuel(20);
                    _checkFuel = true;
                }
                OnQuit_No();
            }, () => {
                UpdateFunds(SSTools.GetDictInt("funds", r.Dict) - _local.Funds);
            });
        } else if(r.Error == "errNoFunds") {
            Notification.Add("Not enough money!");
        } else {
            HandleResponseError(r);
        }
    }

    private void OnHelpAd()
    {
        _vim.CameraScript.enabled = true;
        _local.Ads.ShowRewardedVideo(() => {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("id", _local.ActiveProfile.ID);
            pars.Add("token", _local.Token);
            pars.Add("consume", true);
            _api.SendRequest("/ad/", pars, OnHelpAdCompleted);
        });
    }

    private void OnHelpAdCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess()) {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            OverlayManager.Instance.DoCycle(() => {
                if(_checkFuel) {
                    HelpResetVehicle();
                    _vim.AddFuel(20);
                } else {
                    UpdateWorldOrigin();
                    _checkFuel = true;
                    _vim.AddFuel(20);
                }
                OnQuit_No();
            }, null);
        } else {
            HandleResponseError(r);
        }
    }

    private void OnHelpCancel()
    {
        _vim.CameraScript.enabled = true;
    }

    private void HelpResetVehicle()
    {
        TrafficSystem ts = TrafficSystem.Instance();
        if(ts) { ts.Clear(); }

        IWCell cell = IWPlayer.Instance.Cell;
        BetterList<IWRoadData> entries = new BetterList<IWRoadData>();
        BetterList<IWRoadData> exits = new BetterList<IWRoadData>();
        cell.GetAllTrafficEntries(entries, exits);
        IWRoadData rd = null;
        for(int i = 0; i < entries.Count; ++i) {
            if(entries[i].direction == _activeCellEntry) {
                rd = entries[i];
                break;
            }
        }
        if(rd == null) {
            rd = entries[0];
        }
        TrafficWaypoint wp = rd.waypoint;
        while(wp.tag == "NoTruckSpawn") {
            wp = wp.Destinations[0];
        }
        ResetVehiclePosition(wp.Transf);
    }

    private void ResetVehiclePosition(Transform location)
    {
        VehicleInputManager vim = _vim;
        vim.transform.rotation = location.rotation;
        GameObject temp = new GameObject("helpspawnpoint");
        Vector3 pos = location.position;
        RaycastHit hit;
        if(Physics.Raycast(pos, -Vector3.up, out hit, 10.0f, 4096)) {
            temp.transform.position = hit.point;
            temp.transform.Translate(0.8f * Vector3.up);
        }
        vim.transform.position = temp.transform.position;
        DestroyImmediate(temp);
    }

    private void OnRewardOk(object arg)
    {
        _vim.CameraScript.enabled = true;
        _vim.enabled = true;
        _gmh.HospitalBtn.gameObject.SetActive(_enterHospitalBtn);

        int change = (int)arg;
        UpdateFunds(change);
    }

    private void OnRewardBonus()
    {
        if(_local.Ads.IsRewardedVideoReady()) {
            _local.Ads.ShowRewardedVideo(() => {
                Dictionary<string, object> pars = new Dictionary<string, object>();
                pars.Add("id", _local.ActiveProfile.ID);
                pars.Add("token", _local.Token);
                pars.Add("consume", false);
                _api.SendRequest("/ad/", pars, OnRewardAdCompleted);
            });
        } else {
            _gmh.Reward.UpdateAdStatus(_local.Ads.IsRewardedVideoReady(), _local.AdValue, false);
        }
    }

    private void OnRewardAdCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess()) {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            _gmh.Reward.UpdateAdStatus(_local.Ads.IsRewardedVideoReady(), _api.Booster ? _local.AdValue * 2 : _local.AdValue, true);
        } else {
            HandleResponseError(r);
        }
    }

    public bool OnPatientAssetLoaded(IWPatient p, ref bool enablepickup)
    {
        if(!_iwready) { return false; }

        if(_emergency == null) {
            return false;
        }

        var av = _vim as AmbulanceVehicle;
        if(av != null) {
            enablepickup = !av.IsPatient();
        } else {
            enablepickup = true;
        }

        if(_emergency.Number == p.Number) {
            // store p in _loadedPatients make sure to find a new empty slot
            for(int i = 0; i < _loadedPatients.Count; ++i) {
                if(!_loadedPatients[i].isActiveAndEnabled) {
                    _loadedPatients[i] = p;
                    return true;
                }
            }
            _loadedPatients.Add(p);

            return true;
        }

        return false;
    }

    public void ShowFireButton(bool show)
    {
    }

    public void ShowPatientButton(bool show)
    {
        _gmh.PatientBtn.gameObject.SetActive(show);
    }

    public void OnPatientBtn()
    {
        Drivetrain dt = _vim.Drivetrain;
        if(dt.velo > 1) {
            Notification.Add("You have to Stop!");
            return;
        }

        StartEmergency(IWPatient.current);

        OverlayManager.Instance.DoCycle(() => {
            _gmh.PatientBtn.gameObject.SetActive(false);
            ShowAmbulanceGameplayUI(false);

            UpdateWorldOrigin();

            TrafficSystem ts = TrafficSystem.Instance();
            if(ts) {
                ts.Suspend();
            }
            AmbulanceVehicle av = (_vim as AmbulanceVehicle);
            av.StartPatientLoading();
        }, () => {
        });
    }

    private void StartEmergency(IWPatient p)
    {
        AmbulanceVehicle av = _vim as AmbulanceVehicle;
        av.LoadPatient(p, _gmh.PatientUI, OnPatientLoaded);
    }

    private void OnPatientLoaded(object arg)
    {
        IWPatient p = arg as IWPatient;
        _emergency = GameData.GetPatientObjectDataNum(p.Number);

        VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
        int time = Mathf.RoundToInt( (vehicle.GetLifeSupport() + 100.0f) * _emergency.LastGPSDistance * (11 - _emergency.Category) / 100.0f);
        _emergency.MaxLifeSupport += time;
        _emergency.LifeSupport += time;

        AchievementManager.Instance.Report("patient_on_board", true);

        OverlayManager.Instance.DoCycle(() => {
            ShowAmbulanceGameplayUI(true);
            TrafficSystem ts = TrafficSystem.Instance();
            if(ts) {
                ts.Resume();
            }

            AmbulanceVehicle av = (_vim as AmbulanceVehicle);
            av.FinishPatientLoading();
        }, () => {
            OnNavigateToDepot();
            UpdateResources(false, () => {
                UpdateLifeSupport(_emergency.LifeSupport, _emergency.MaxLifeSupport);
            });
        });
    }

    public void OnPatientCompleted()
    {
        // Make sure that ambulance has a patient
        if(_emergency == null) { return; }
        if(!(_vim as AmbulanceVehicle).IsPatient()) { return; }

        if(_vim.Drivetrain.FakeVeloKmh > 5) {
            Notification.Add("Please slow down!");
        }

        _canunload = true;
    }

    private void ActivatePatientInHospital()
    {
        if(_emergency == null) { return; }

        Dictionary<string, object> pars = new Dictionary<string, object>();
        pars.Add("id", _local.ActiveProfile.ID);
        pars.Add("vid", _local.VehicleID);
        pars.Add("nr", _emergency.Number);
        _api.SendRequest("/patient/", pars, OnPatientResponse, _emergency);

        _emergency = null;
    }

    private void OnPatientResponse(APIResponse r)
    {
        if(r.IsResponseSuccess()) {
            PatientObjectData pod = (r.Context as PatientObjectData);

            VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);

            vehicle.Patients = SSTools.GetDictInt("patients", r.Dict);
            _local.Patients = SSTools.GetDictInt("total_patients", r.Dict);
            int funds = SSTools.GetDictInt("funds", r.Dict);
            int bonus = SSTools.GetDictInt("bonus", r.Dict);
            int nbooster = SSTools.GetDictInt("nbooster", r.Dict);
            int booster = SSTools.GetDictInt("booster", r.Dict);

            _iw.ClearRoute();
            _iw.HideDirectionArrows();
            _gmh.RouteDistance.gameObject.SetActive(false);

            pod.ResetTime = SSTools.Seconds() + ResetTime;
            _expatients.Add(pod.Number, pod);

            AmbulanceVehicle av = (_vim as AmbulanceVehicle);
            av.ShowPatient(false);

            UpdateLifeSupport(0, 1, true);

            AchievementManager.Instance.Report("booster", nbooster);
            AchievementManager.Instance.Report("time_remaining", pod.LifeSupport);
            AchievementManager.Instance.Report("patient_on_board", false);

            OverlayManager.Instance.DoCycle(() => {
                AchievementManager.Instance.Report("total_patients", _local.Patients);

                PatientObjectData next = GetAvailablePatientData((EmergencyCategory)UnityEngine.Random.Range(1,4));
                if(next != null) {
                    IWManager.IWRouteData rd = _iw.FindRouteToCell(next.X, next.Y, (IWDirection)next.AccessFrom, IWPlayer.Instance.Waypoint,
                        IWDestinationType.IWDestination1, false);
                    if(rd.path != null) {
                        next.LastGPSDistance = rd.path.Count - 1;
                    }
                }

                int itemsNow = GameData.AvailableItemCount(funds, _local.Patients);
                int newItems = itemsNow - _depotItems;
                _depotItems = itemsNow;

                _vim.CameraScript.enabled = false;
                _vim.enabled = false;

                // Show reward screen
                int bonusValue = (booster > 0 || nbooster > 0) ? _local.AdValue * 2 : _local.AdValue;
                _gmh.Reward.Show(
                    bonusValue, _local.Ads.IsRewardedVideoReady(),
                    funds - _local.Funds, newItems, bonus,
                    booster, nbooster, next,
                    OnRewardOk, OnRewardBonus);
            }, null);
        } else {
            HandleResponseError(r);
        }
    }

    private void ShowAmbulanceGameplayUI(bool show)
    {
        _gmh.BeaconsBtn.gameObject.SetActive(show);
        _gmh.Headlights.gameObject.SetActive(show);
        _gmh.MinimapBtn.gameObject.SetActive(show);
        _gmh.Wipers.gameObject.SetActive(show);
        _gmh.CruiseControl.gameObject.SetActive(show);
        _gmh.Speed.gameObject.SetActive(show);
        _gmh.GPS.gameObject.SetActive(show);
        _gmh.Fuel.transform.parent.gameObject.SetActive(show);
        _gmh.DriverCamera.gameObject.SetActive(show);
        _gmh.RouteDistance.gameObject.SetActive(show);

        if(show) {
            _gmh.HeadlightBeam.gameObject.SetActive(_vim.IsHeadlamps());
        } else {
            _gmh.HeadlightBeam.gameObject.SetActive(false);
            // Disable minimap too when patient is displayed
            IWMinimap.Instance.Show(false);
            _gmh.MinimapBtn.defaultColor = Color.white;
        }
        PlayerInput pi = PlayerInput[(int)_local.InputMode];
        pi.gameObject.SetActive(show);
        _vim.CameraScript.enabled = show;
        _vim.CameraScript.GetComponent<Camera>().enabled = show;
    }

    private void OnPatientUpdate()
    {
        _patientUpdateTimer = vp_Timer.In(1.0f, OnPatientUpdate, 1, 0);

        if(_local.IsAds()) { _local.Ads.Tick(); }

        if(_gmh.SimpleGPS.isActiveAndEnabled) {
            return;
        }

        int now = SSTools.Seconds();
        BetterList<PatientObjectData> coolDown = new BetterList<PatientObjectData>();

        // Figure out expired patients
        foreach(int key in _expatients.Keys) {
            PatientObjectData pod = _expatients[key];
            if(pod.ResetTime < now) {
                pod.Reset();
                coolDown.Add(pod);
            }
        }

        for(int i = 0; i < coolDown.Count; ++i) {
            _expatients.Remove(coolDown[i].Number);
        }
    }

    private PatientObjectData GetAvailablePatientData(EmergencyCategory cat)
    {
        PatientObjectData pod = null;

        int attempts = 0;
        do {
            ++attempts;
            if(attempts > 100) { break; }

            pod = GameData.GetPatientObjectData(cat);
            if(pod == null) { break; }
        } while(!pod.IsAvailable() || _iw.IsCellVisible(pod.Key));

        return pod;
    }
	#endregion

	#region Hospital
    public void ShowHospitalButton(bool show)
    {
        _enterHospitalBtn = show;
        AmbulanceVehicle av = _vim as AmbulanceVehicle;
        if(!av.Patient.activeInHierarchy) {
            _gmh.HospitalBtn.gameObject.SetActive(show);
        }
        if(!show) {
            _canunload = false;
        }
    }

    public void OnHospitalButton()
    {
        VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
        vehicle.InDepot = true;

        StartExit();
    }
	#endregion

	#region ResourceManagement
	private void UpdateResources(bool funds, SSTools.Callback callback)
	{
		ResourceUpdateData resourceUpdateData = new ResourceUpdateData();
		resourceUpdateData.callback = callback;
		resourceUpdateData.funds = funds;
		_resourceUpdates.Add(resourceUpdateData);
	}

	private void TickResourceUpdates()
	{
		if(_resourceUpdates.Count == 0) { return; }

		if(_currentResourceUpdate == null) {
			var next = _resourceUpdates[0];
			_resourceUpdates.RemoveAt(0);
			if(next.funds == _resourcesFunds) {
				next.callback();
				return;
			}

			_currentResourceUpdate = next;

			if(next.funds) {
				_gmh.TWPatient.to = new Vector3(0.1f, 0.1f, 0.1f);
				_gmh.TWPatient.onFinished.Clear();
				_gmh.TWPatient.onFinished.Add(new EventDelegate(ShowFundsResource));
				_gmh.TWPatient.SetStartToCurrentValue();
				_gmh.TWPatient.ResetToBeginning();
				_gmh.TWPatient.PlayForward();
			} else {
				_gmh.TWFunds.to = new Vector3(0.1f, 0.1f, 0.1f);
				_gmh.TWFunds.onFinished.Clear();
				_gmh.TWFunds.onFinished.Add(new EventDelegate(ShowPatientResource));
				_gmh.TWFunds.SetStartToCurrentValue();
				_gmh.TWFunds.ResetToBeginning();
				_gmh.TWFunds.PlayForward();
			}
		}
	}

	private void ShowFundsResource()
	{
		_gmh.TWPatient.gameObject.SetActive(false);
		_gmh.TWFunds.gameObject.SetActive(true);

		_gmh.TWFunds.to = Vector3.one;
		_gmh.TWFunds.onFinished.Clear();
		_gmh.TWFunds.onFinished.Add(new EventDelegate(UpdateCurrentResource));
		_gmh.TWFunds.SetStartToCurrentValue();
		_gmh.TWFunds.ResetToBeginning();
		_gmh.TWFunds.PlayForward();
	}

	private void ShowPatientResource()
	{
		_gmh.TWFunds.gameObject.SetActive(false);
		_gmh.TWPatient.gameObject.SetActive(true);

		_gmh.TWPatient.to = Vector3.one;
		_gmh.TWPatient.onFinished.Clear();
		_gmh.TWPatient.onFinished.Add(new EventDelegate(UpdateCurrentResource));
		_gmh.TWPatient.SetStartToCurrentValue();
		_gmh.TWPatient.ResetToBeginning();
		_gmh.TWPatient.PlayForward();
	}

	private void UpdateCurrentResource()
	{
		_resourcesFunds = _currentResourceUpdate.funds;
		_currentResourceUpdate.callback();
		_currentResourceUpdate = null;
	}

	// delayed Update to make sure there don't collide with patient cycling
	private void OnResourceTimer()
	{
		_resourceTimer = vp_Timer.In(10.0f, OnResourceTimer);
		if(_emergency != null) { return; }

		UpdateResources(!_resourcesFunds, () => {});
	}

    public void UpdateLifeSupport(int current, int max, bool force = false)
    {
        if(_lifesupportUpdateTime > Time.time && !force) { return; }
        if(_prevLifeSupport == current && !force) { return; }
        _prevLifeSupport = current;

        _lifesupportUpdateTime = Time.time + 1.0f;
        if(!_resourcesFunds && _currentResourceUpdate == null) {
            DoUpdateLifeSupport(current, max);
        } else {
            UpdateResources(false, () => { DoUpdateLifeSupport(current, max); });
        }
	}

    private void DoUpdateLifeSupport(int current, int max)
    {
        _gmh.LifeSupportAmount.text = current + "s";
		var tween = _gmh.LifeSupportAmount.GetComponent<TweenScale>();
		tween.ResetToBeginning();
		tween.PlayForward();

        _gmh.LifeSupport.value = current / (float)max;
    }
	#endregion

    #region Water
    public void OnWaterHydrant(bool entered)
    {
    }

    public void OnWaterHydrantBtn()
    {
    }
    #endregion

    #region Safety
    public void OnBeaconsBtn()
    {
        if(!_vim) { return; }

        AlarmBeacons ab = _vim.Beacons;
        bool active = !ab.IsActive;
        ab.Activate(active);

        UIButton ub = UIButton.current;
        ub.defaultColor = (active) ? SSTools.darkgreen : Color.white;
    }

    public bool NeedFreeRoad(Vector3 pos)
    {
        if(IWPlayer.Instance == null) { return false; }

        return (_vim.Beacons.IsActive && (IWPlayer.Instance.Transf.position - pos).sqrMagnitude < 2500);
    }
    #endregion

    #region Carwash
    public void OnCarwash(bool enable)
    {
        UpdateResources(true, () => {});

        _gmh.CarwashBtn.gameObject.SetActive(enable);
    }

    private void OnCarwashBtn()
    {
        OverlayManager.Instance.DoCycle(() => {
            _gmh.CarwashBtn.gameObject.SetActive(false);
            UpdateWorldOrigin();
            _gmh.Carwash.Show(_local.AdValue, _local.Ads.IsRewardedVideoReady(),
                OnCarwashPay, OnCarwashAd, OnCarwashCancel);
        }, null);
    }

    private void OnCarwashPay()
    {
        _vim.CameraScript.enabled = true;
        Dictionary<string, object> pars = new Dictionary<string, object>();
        pars.Add("id", _local.ActiveProfile.ID);
        pars.Add("token", _local.Token);
        pars.Add("amount", _local.AdValue);
        _api.SendRequest("/pay/", pars, OnCarwashPayCompleted);
    }

    private void OnCarwashPayCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess()) {
            _local.Token = SSTools.GetDictString("token", r.Dict);

            OverlayManager.Instance.DoCycle(() => {
                VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
                vehicle.Dirt = 1;
                _vim.Dirt = 1;

                AchievementManager.Instance.Report("wash", true);
            }, () => {
                UpdateFunds(SSTools.GetDictInt("funds", r.Dict) - _local.Funds);
                Notification.Add("Your vehicle is clean!");
            });
        } else if(r.Error == "errNoFunds") {
            Notification.Add("Not enough money!");
        } else {
            HandleResponseError(r);
        }
    }

    private void OnCarwashAd()
    {
        _vim.CameraScript.enabled = true;
        _local.Ads.ShowRewardedVideo(() => {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("id", _local.ActiveProfile.ID);
            pars.Add("token", _local.Token);
            pars.Add("consume", true);
            _api.SendRequest("/ad/", pars, OnCarwashAdCompleted);
        });
    }

    private void OnCarwashAdCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess()) {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            OverlayManager.Instance.DoCycle(() => {
                VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
                vehicle.Dirt = 1;
                _vim.Dirt = 1;

                AchievementManager.Instance.Report("wash", true);
            }, null);
        } else {
            HandleResponseError(r);
        }
    }

    private void OnCarwashCancel()
    {
        _vim.CameraScript.enabled = true;
    }
    #endregion

    #region Depot
    public void EnterDepot(bool show)
    {
        _gmh.DepotBtn.gameObject.SetActive(show);
    }

    private void OnDepotBtn()
    {
        _vim.GetComponent<Rigidbody>().isKinematic = true;

        VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
        vehicle.InDepot = true;

        StartExit();
    }
    #endregion

    void OnDestroy()
    {
        if(_patientUpdateTimer != null) {
            _patientUpdateTimer.Cancel();
            _patientUpdateTimer = null;
        }
        if(_resourceTimer != null) {
            _resourceTimer.Cancel();
            _resourceTimer = null;
        }
        if(_bannerTimer != null) {
            _bannerTimer.Cancel();
            _bannerTimer = null;
        }
        AchievementManager.Instance.UnlockCallback = null;
    }

    public void OnWipersButton()
    {
        if(!_vim) { return; }

        int wipers = _vim.OnWipers();
        UIButton ub = UIButton.current;
        if(wipers == 2) {
            ub.defaultColor = Color.blue;
        } else if(wipers == 1) {
            ub.defaultColor = SSTools.darkgreen;
        } else {
            ub.defaultColor = Color.white;
        }
    }

    // For testing rain only
    public void OnStartRain()
    {
        if(!_vim) { return; }

        IWClimate.Instance.SwitchRain();
    }

    private void OnRainStateChanged(object arg)
    {
        if(_vim == null) { return; }

        object[] args = (object[])arg;
        bool startRain = (bool)args[0];
        bool isRaining = (bool)args[1];

        if(startRain) {
            _vim.StartRain(true);
            if(!isRaining) {
                _vim.PauseRain();
            } else {
                _vim.ResumeRain();
            }
        } else {
            _vim.StartRain(false);
        }
    }

    #region Traffic
    private bool IsSafeForTraffic(object args)
    {
        TrafficWaypoint wp = args as TrafficWaypoint;
        if(wp){
            for(int i = 0; i < _loadedPatients.Count; ++i) {
                IWPatient p = _loadedPatients[i];
                if(p != null && p.isActiveAndEnabled) {
                    float d = (wp.Transf.position - p.Transf.position).sqrMagnitude;
                    // 15m is just a guess from testing (longest distance between ambulance and patient)
                    if(d < 225) { return false; }
                }
            }
        }

        return true;
    }
    #endregion

    #region API
    void OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus) {
            if(!_local.Ads.IsAdVisible()) {
                OnExitButton();
                if(_vim) {
                    VehicleProperties vehicle = GameData.GetVehicle(_local.VehicleID);
                    // store save player on the ground:
                    RaycastHit hit;
                    bool isRaycast = Physics.Raycast(_vim.transform.position, -Vector3.up, out hit, 20.0f, 4096);
                    if(isRaycast) {
                        IWCell cell = hit.collider.GetComponentInParent<IWCell>();

                        UpdateWorldOrigin(cell);
                        vehicle.State = _vim.SerializeState();

                        if(cell != null && !string.IsNullOrEmpty(vehicle.SpawnCell)
                            && !vehicle.SpawnCell.StartsWith(cell.GetKey())) {
                            vehicle.SpawnCell = cell.GetKey();
                        }
                    } else {
                        vehicle.State = new Dictionary<string, object>();
                    }
                    vehicle.SetClimate(IWClimate.Instance.Snow, IWClimate.Instance.Outside);
                    vehicle.WorldMap = _iw.MapName;

                    _local.Save(GameData);
                }
            }
        }
        _local.Ads.OnPause(pauseStatus);
    }
    #endregion

    #region Achievement banner
    private void OnAchievementUnlocked(object args)
    {
        if(_local.IsAds()) {
            _local.Ads.ShowBanner(false);
            if(_bannerTimer == null) {
                _bannerTimer = vp_Timer.In(60, ShowBanner);
            }
        }
    }

    private void ShowBanner()
    {
        if(_local.IsAds()) { _local.Ads.ShowBanner(true); }
    }
    #endregion

    #region ResourceManagement
    private class ResourceUpdateData
    {
        public SSTools.Callback callback;
        public bool funds;
    }

    private BetterList<ResourceUpdateData> _resourceUpdates = new BetterList<ResourceUpdateData>();
    bool _resourcesFunds;
    bool _resourceUpdateInProgress;
    ResourceUpdateData _currentResourceUpdate;
    #endregion
    int _prevLifeSupport = 0;
    float _lifesupportUpdateTime = 0;
}
