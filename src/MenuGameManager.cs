/*
 * Runs the main menu scene: Awake makes sure one shared game-data object exists, widens the camera
 * for narrow aspect ratios and publishes the static instance. Start loads the save or sets up a
 * new game, then hands the API, player and data references to every menu sheet. It also spawns the
 * selected vehicle and starts the stats-sync and offer timers, each of which reschedules itself.
 * Update activates the first sheet a few frames in and handles the back key. While the player is
 * online, it turns queued purchases and refunds into server requests whose callbacks rebuild owned
 * items, vehicles and IAP ids. Rewarded-video offers go from a timer-shown button, through OfferUI
 * and an ad, to a server request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;

public class MenuGameManager : MonoBehaviour
{
//================   public members   ===============
    public GameObject GameDataPrefab;
    /// <summary>
    /// Drives every sheet transition; the first sheet is activated through it in Update.
    /// </summary>
    public MenuSheetManager SheetManager;
    /// <summary>
    /// Parent whose MenuSheet children, inactive ones included, all receive Initialize in Start.
    /// </summary>
    public GameObject Sheets;
    public WelcomeSheet WelcomeSheet;
    public GarageSheet GarageSheet;
    public Light MainLight;
    public OfferUI Offer;
    /// <summary>
    /// OnOfferTimer only ever picks index 0 or 1; each button's Tag IntValue is the offer type
    /// passed to OfferUI.
    /// </summary>
    public UIButton[] OfferBtns;
    public AudioSource MenuAudio;
    public AudioSource RadioChatter;
    public Animator[] Patients;
    public UIWidget UIBase;
//=================   properties   ==================
    public static MenuGameManager Instance
    {
        get
        {
            // Assigned in Awake, so it is null until this component has woken.
            return __instance;
        }
    }
//==================   members   ====================
    private vp_Timer _syncStatsTimer;
    /// <summary>
    /// Replaced on every reschedule, so OnOfferOk and OnDestroy always cancel the pending call
    /// rather than an expired one.
    /// </summary>
    private vp_Timer _offerTimer;
    private MenuSheet _firstSheet;
    private bool _initialized = false;
    /// <summary>
    /// -1 means not yet scheduled; the first Update sets it to a frame five frames ahead.
    /// </summary>
    private int _initFrame = -1;
    private APIManager _api;
    private GameDataProperties _data;
    private LocalPlayer _local;
    /// <summary>
    /// The offer button currently shown, or null when none is up.
    /// </summary>
    private UIButton _currentOffer;
//================   static members   ===============
    private static MenuGameManager __instance;

//================   public methods   ===============
    void Awake()
    {
        UIHelper.Instance.Clear();

        // An existing object with this name is reused, so the prefab is instantiated only when
        // none is found.
        GameObject go = GameObject.Find("_GameData_");
        if(go == null)
        {
            go = Instantiate(GameDataPrefab);
            go.name = "_GameData_";
        }
        _data = go.GetComponent<GameDataProperties>();

        // Divides the longer side by the shorter so both orientations are judged alike: 1920x1080
        // gives 1.78 and keeps the default FOV, while 1024x768 gives 1.33, which is below 1.5, so
        // the FOV becomes 75.
        if(Screen.width > Screen.height)
        {
            if((float)Screen.width / (float)Screen.height < 1.5f)
                Camera.main.fieldOfView = 75;
        }
        else
        {
            if((float)Screen.height / (float)Screen.width < 1.5f)
                Camera.main.fieldOfView = 75;
        }

        __instance = this;
    }

    void Start()
    {
        bool offer = false;
        bool welcome = false;

        _local = LocalPlayer.Instance();
        _api = APIManager.Instance;

        MenuSheet[] sheets = Sheets.GetComponentsInChildren<MenuSheet>(true);
        // SaveGameLoaded is set below, so loading and new-game setup run only on the first menu
        // visit of a session.
        if(!_local.SaveGameLoaded)
        {
            // A failed load is handled as a new game: quality is chosen by available memory, the
            // default vehicle is marked owned and the welcome notice is queued.
            if(!_local.Load(_data))
            {
                Debug.Log("Unable to load saved data!");
                if(Globals.IsLowMemory())
                {
                    _local.GameQuality = Quality.eLow;
                    _local.Traffic = false;
                    _local.ShadowMode = 2;
                    MainLight.shadows = LightShadows.None;
                    QualitySettings.SetQualityLevel(0, true);
                }
                else
                    QualitySettings.SetQualityLevel(1, true);
                VehicleProperties carprop = _data.GetVehicle(_local.VehicleID);
                if(carprop != null)
                    carprop.Owned = true;
                welcome = true;
            }
            // Set for any first visit, loaded or not; it suppresses the interstitial video and the
            // initial stats ping, and ads are initialized instead.
            offer = true;
            _local.SaveGameLoaded = true;
        }

        NGUITools.soundVolume = 1f;
        _local.RealGameplay = true;

        TweenVolume tween = GetComponent<TweenVolume>();
        tween.to = _local.MusicVolume;

        foreach(MenuSheet s in sheets)
        {
            s.Initialize(SheetManager, _api, _local, _data);
        }
        // Not shown here; Update activates it once the delayed start frame arrives.
        _firstSheet = WelcomeSheet;

        GarageSheet.SpawnVehicle(_local.VehicleID);

        // Only on a later return to the menu in the same session is an interstitial shown, and
        // only if one is ready.
        if(!offer)
        {
            if(_local.IsAds() && _local.Ads.IsVideoReady())
                _local.Ads.ShowVideo(null);
        }
        if(!offer)   // Do not send ping to the server during new game
            _syncStatsTimer = vp_Timer.In(1.0f, SyncronizeStats, 1);
        else
            _local.Ads.Initialize();

        if(welcome)
            MessageManager.Instance.AddMessage("We use device identifiers to personalise your profile and ads.", "Info");

        // The first offer check comes 5 to 10 seconds after the menu opens.
        _offerTimer = vp_Timer.In(UnityEngine.Random.Range(5f, 10f), OnOfferTimer, 1);

        foreach(Animator a in Patients)
        {
            // A random start point and speed keep the patient animations out of step with each
            // other.
            a.Play("Idle", 0, UnityEngine.Random.Range(0f, 1f));
            a.speed = UnityEngine.Random.Range(0.8f, 1.1f);
        }
    }
    void Update ()
    {
        if(_initFrame == -1)
        {
            _initFrame = Time.frameCount + 5;
        }
        // _initialized stops this from repeating; the frame equality alone would only match once
        // anyway.
        if(!_initialized && _initFrame == Time.frameCount)
        {
            _initialized = true;
            SheetManager.ActivateSheet(_firstSheet, true);
        }

        // On the welcome sheet, back exits the game; elsewhere it goes back only from an
        // SSMenuSheet that has a previous sheet.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(SheetManager.ActiveSheet == WelcomeSheet)
                WelcomeSheet.OnExitGame();
            else
            {
                SSMenuSheet p = SheetManager.ActiveSheet as SSMenuSheet;
                if(p && p.PrevSheet != null)
                    p.OnPrevButton();
            }
        }

        if(Input.GetKeyDown(KeyCode.L))
        {
            AlarmBeacons a = GarageSheet.VIM.GetComponent<AlarmBeacons>();
            a.Activate(true);
        }

        // Each frame handles at most one queued purchase and one queued refund.
        if(_local.Online)
        {
            Product p = _local.GetPurchase();
            if(p != null)
            {
                // The purchase is removed and saved before the request, so it is not sent again
                // next frame; OnIAPServerCompleted handles the reply.
                _local.RemovePurchase(p);
                _local.Save(_data);

                SendIAPServer(p, p.receipt);
            }

            Product pr = _local.GetRefund();
            if(pr != null)
            {
                MessageManager.Instance.AddMessage("'" + pr.metadata.localizedTitle + "' has been refunded!", "Info");
                // The refunded product is locked locally first, and the server reply then rebuilds
                // the owned lists in OnIAPRefundedCompleted.
                _data.LockLocalIap(pr.definition.id, _local);

                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("id", _local.ActiveProfile.ID);
                dict.Add("iapid", pr.definition.id);
                _api.SendRequest("/refundiap/", dict, OnIAPRefundedCompleted, pr.definition.id);
            }
        }

        if(RadioChatter && MenuAudio)
        {
            // Radio chatter follows the music at half its volume, for example 0.8 gives 0.4.
            RadioChatter.volume = MenuAudio.volume/2;
        }

        _local.Ads.Tick();
    }

    private void SendIAPServer(Product item, string receipt)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("id", _local.ActiveProfile.ID);
        dict.Add("iapid", item.definition.id);
        dict.Add("store", 0);
        dict.Add("receipt", receipt);
        // The Product is passed as context so OnIAPServerCompleted can retrieve it from r.Context.
        _api.SendRequest("/iap/", dict, OnIAPServerCompleted, item);
    }
    /// <summary>
    /// After a refund, the server's lists replace local state: items are cleared and re-added,
    /// returned vehicles are marked owned, and the IAP list is rebuilt.
    /// </summary>
    private void OnIAPRefundedCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess())
        {
            SSMenuSheet sheet = SheetManager.ActiveSheet as SSMenuSheet;
            bool updItems = false;

            if(r.Dict.Contains("items"))
            {
                _local.ClearItems();
                IList list = r.Dict["items"] as IList;
                // Ids arrive as long values and are narrowed to int.
                foreach(long item in list)
                {
                    int id = (int)item;
                    _local.AddItem(id);
                }
                updItems = _data.UpdateActiveItems();
            }

            if(r.Dict.Contains("vehicles"))
            {
                bool isvehicle = false;

                IList list = r.Dict["vehicles"] as IList;
                VehicleProperties firstvehicle = null;
                foreach(var v in list)
                {
                    // Each vehicle entry is a list of vehicle id, patients and mileage, in that
                    // order.
                    IList vehicle = v as IList;

                    int vehicleID = (int)((long)vehicle[0]);
                    int patients = (int)((long)vehicle[1]);
                    int mileage = (int)((long)vehicle[2]);

                    VehicleProperties carprop = _data.GetVehicle(vehicleID);
                    if(vehicleID == _local.VehicleID)
                        isvehicle = true;
                    carprop.Owned = true;
                    carprop.Patients = patients;
                    carprop.Mileage = mileage;
                    if(firstvehicle == null)
                       firstvehicle = carprop;
                }
                // If the selected vehicle is not among those returned, the first returned one is
                // selected and respawned; otherwise the garage only refreshes when active items
                // changed.
                if(!isvehicle && firstvehicle != null)
                {
                    _local.VehicleID = firstvehicle.ID;
                    GarageSheet.SpawnVehicle(_local.VehicleID);
                }
                else if(updItems)
                    GarageSheet.ResetProperties();
            }

            // Cleared even when the reply has no "iap" key, which leaves the list empty.
            _local.ClearIap();
            if(r.Dict.Contains("iap"))
            {
                IList list = r.Dict["iap"] as IList;
                foreach(string iap in list)
                {
                    _local.AddIap(iap);
                }
            }

            if(sheet)
                sheet.OnBuyIAPCompleted(r);
        }
        else
        {
            SheetManager.Notification.Add(r.Error, true);
        }
    }

    /// <summary>
    /// On success, the purchase is applied from the server's reply and saved before the store
    /// transaction is completed. Unlike the refund path, items and vehicles are added to what is
    /// already owned, not replaced.
    /// </summary>
    private void OnIAPServerCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess())
        {
            Product item = r.Context as Product;
            if(item != null)
                _data.UnlockLocalIap(item.definition.id, _local);
            string iapid = SSTools.GetDictString("iapid", r.Dict);
            _local.AddIap(iapid);
            // Funds are taken from the server value, not added to the local one.
            _local.Funds = SSTools.GetDictInt("funds", r.Dict);
            _local.Save(_data);
            // Free IAPs have no store transaction to complete.
            if(!_local.IsFreeIap(iapid))
                IAPManager.Instance.CompletePurchase(item);

            SSMenuSheet sheet = SheetManager.ActiveSheet as SSMenuSheet;

            if(r.Dict.Contains("items"))
            {
                IList list = r.Dict["items"] as IList;
                foreach(long itemId in list)
                {
                    int id = (int)itemId;
                    _local.AddItem(id);
                }
            }
            if(r.Dict.Contains("vehicles"))
            {
                IList list = r.Dict["vehicles"] as IList;
                foreach(IList vehicle in list)
                {
                    int vehicleID = (int)((long)vehicle[0]);
                    VehicleProperties carprop = _data.GetVehicle(vehicleID);
                    if(carprop != null)
                        carprop.Owned = true;
                }
            }
            SheetManager.Notification.Add("Thank you!\nPurchase Successful!", true);

            // The cast yields null when the active sheet is not an SSMenuSheet, so nothing is
            // refreshed then.
            if(sheet)
            {
                sheet.UpdateFunds();
                sheet.OnBuyIAPCompleted(r);
            }
        }
        else
        {
            // An invalid receipt shows no message; an ended free promotion clears the free IAPs;
            // any other error shows a generic notice.
            if(r.Error == "errIAPReceipt")
            {
                // Do not send the new receipt if the receipt is invalid!
            }
            else if(r.Error == "errFreeIAP")
            {
                MessageManager.Instance.AddMessage("Sorry, this free product promotion has ended.\n\nJalleRel Team", "Info");
                _local.ClearFreeIap();
            }
            else
            {
                MessageManager.Instance.AddMessage("Sorry, there has been a problem to receive your purchase. Don't worrie, make sure you are connected to Insternet & restart the game! For more info please write to support@studio.example\n\nJalleRel Team", "Info");
            }
        }
    }

    /// <summary>
    /// Sends one queued stats batch per call. It returns without rescheduling when the profile has
    /// no unique id or the player is offline.
    /// </summary>
    private void SyncronizeStats()
    {
        Profile pro = _local.ActiveProfile;
        if(string.IsNullOrEmpty(pro.UniqueId))
            return;

        if(!_local.Online)
            return;

        Stats stat = pro.GetNextStats();
        // With no batch left, nothing is sent and the one-second chain stops.
        if(stat != null)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("id", pro.ID);
            dict.Add("serial", pro.StatSerial);
            dict.Add("stats", stat.StatDict);

            // The full save is attached only while the server copy is stale, together with a
            // serial built from the save string, the profile's save key and the API offset.
            if(!_local.ServerSaved)
            {
                string savestr = _local.GetSaveForServer(_data);
                dict.Add("save", savestr);
                dict.Add("ss", LocalPlayer.GetSaveSerial(savestr, _local.ActiveProfile.SaveKey, _api.Offset));
            }

            // The lambda captures this exact profile and batch so the callback removes only what
            // was sent.
            _api.SendRequest("/stats/", dict, (APIResponse r) =>
                {
                    SyncStatsCallback(r, pro, stat);
                });
        }
    }

    /// <summary>
    /// On success, the distance is added to the total, the server's serial is stored, the batch is
    /// removed and the result saved; the next sync runs one second later.
    /// </summary>
    private void SyncStatsCallback(APIResponse r, Profile pro, Stats s)
    {
        if(r.IsResponseSuccess())
        {
            _local.TotalMileage += s.Distance;
            pro.StatSerial = SSTools.GetDictInt("statserial", r.Dict);
            pro.RemoveStats(s);
            _local.ServerSaved = true;
            _local.Save(_data);

            _syncStatsTimer = vp_Timer.In(1.0f, SyncronizeStats, 1);
        }
        else
        {
            // On either failure branch the batch is dropped and saved, and no further sync is
            // scheduled; only these two errors also mark the server copy as current.
            if(r.Error == "errSerial" || r.Error == "errNoVehicle")
            {
                _local.ServerSaved = true;
                pro.RemoveStats(s);
                _local.Save(_data);
            }
            else
            {
                pro.RemoveStats(s);
                _local.Save(_data);
            }
        }
    }

    /// <summary>
    /// Offer type comes from the pressed button's Tag; with the booster active the shown funds
    /// double, so AdValue 100 shows 200.
    /// </summary>
    public void OnOfferBtn()
    {
        Tag tag = UIButton.current.GetComponent<Tag>();
        int funds = APIManager.Instance.Booster == false ? _local.AdValue : _local.AdValue*2;

        Offer.Show(tag.IntValue, funds, OnOfferOk, OnOfferCancel);
    }
    private void OnOfferOk(object args)
    {
        int type = (int)args;
        // The pending timer is cancelled so the button is not withdrawn while the ad plays;
        // OnOfferReceived starts a new one.
        if(_offerTimer != null)
            _offerTimer.Cancel();
        _local.Ads.ShowRewardedVideo(()=>
            {
                OnOfferAdCompleted(type);
            });
    }
    private void OnOfferAdCompleted(int type)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("id", _local.ActiveProfile.ID);
        dict.Add("type", type);
        _api.SendRequest("/offer/", dict, OnOfferReceived);
    }
    /// <summary>
    /// The server returns the granted funds and offer type; type 3 also washes the garage vehicle.
    /// </summary>
    private void OnOfferReceived(APIResponse r)
    {
        if(r.IsResponseSuccess())
        {
            int funds = SSTools.GetDictInt("funds", r.Dict);
            int offerType = SSTools.GetDictInt("type", r.Dict);

            if(offerType == 3)
                GarageSheet.WashVehicle();

            // Funds and the sheet display are updated only when the server value differs.
            if(funds != _local.Funds)
            {
                _local.Funds = funds;
                SSMenuSheet sheet = SheetManager.ActiveSheet as SSMenuSheet;
                if(sheet)
                    sheet.UpdateFunds();
            }
            _local.Save(_data);
        }

        // Whatever the result, the button is hidden and the next offer check comes 50 to 120
        // seconds later.
        _currentOffer.gameObject.SetActive(false);
        _currentOffer = null;

        _offerTimer = vp_Timer.In(UnityEngine.Random.Range(50f, 120f), OnOfferTimer, 1);
    }
    private void OnOfferCancel()
    {
    }

    private void OnOfferTimer()
    {
        // An offer that is still shown when the timer fires is withdrawn, and the next check comes
        // 20 to 40 seconds later.
        if(_currentOffer != null)
        {
            _offerTimer = vp_Timer.In(UnityEngine.Random.Range(20f, 40f), OnOfferTimer, 1);
            _currentOffer.gameObject.SetActive(false);
            _currentOffer = null;
            return;
        }

        // Rescheduled before the ready check, so checks continue every 15 to 30 seconds even when
        // no rewarded video is available.
        _offerTimer = vp_Timer.In(UnityEngine.Random.Range(15f, 30f), OnOfferTimer, 1);
        if(_local.Ads.IsRewardedVideoReady())
        {
            // Pool of button indices: two 0 entries always, and one to three 1 entries as dirt
            // falls below 0.4, 0.2 and 0.1.
            List<int> lst = new List<int>();
            // Increase the probability of funds offer!
            lst.Add(0);
            lst.Add(0);

            VehicleProperties vp = _data.GetVehicle(_local.VehicleID);
            if(vp.Dirt < 0.4f)
            {
                lst.Add(1);
                if(vp.Dirt < 0.2f)
                    lst.Add(1);
                if(vp.Dirt < 0.1f)
                    lst.Add(1);
            }
            // Dirt 0.5 always gives 0; dirt 0.15 gives the pool [0,0,1,1], an even chance; dirt
            // 0.05 gives [0,0,1,1,1], so 1 comes up 3 times in 5.
            int value = lst[UnityEngine.Random.Range(0, lst.Count)];

            // Only the chosen button stays active.
            for(int i = 0; i < OfferBtns.Length; ++i)
            {
                OfferBtns[i].gameObject.SetActive(i == value);
            }

            _currentOffer = OfferBtns[value];
            TweenScale ts = _currentOffer.GetComponent<TweenScale>();
            if(ts)
            {
                // Rewound first so the pop-in replays from its start each time.
                ts.ResetToBeginning();
                ts.PlayForward();
            }
        }
    }

    void OnDestroy()
    {
        SheetManager.Notification.CancelActiveMessage(true);
        // Both timers are cancelled so their callbacks cannot run against this destroyed manager.
        if(_syncStatsTimer != null)
        {
            _syncStatsTimer.Cancel();
            _syncStatsTimer = null;
        }
        if(_offerTimer != null)
        {
            _offerTimer.Cancel();
            _offerTimer = null;
        }
    }

    void OnApplicationPause(bool pauseState)
    {
        // _local is set only in Start, so a pause before then is not forwarded.
        if(_local != null)
        {
            _local.Ads.OnPause(pauseState);
        }
    }
}
