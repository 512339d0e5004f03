/*
 * Keeps the player's funds, jobs, booster expiry, owned items, vehicles and purchase ids, and
 * answers game requests against that state in memory. SendRequest and PostRequest stamp the
 * request dictionary with the session value and a request counter. They then start a coroutine
 * that waits to the end of the frame, passes the URL and dictionary to ProcessLocal, and wraps the
 * JSON text it returns in an APIResponse for the callback. ProcessLocal picks a handler by a path
 * fragment in the URL and changes the shared state. Serialize and Deserialize move the same state
 * to and from a dictionary with matching keys.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;

public class APIManager : MonoBehaviour
{
	/// <summary>
	/// Receives every reply, including the failure replies built when no handler matches.
	/// </summary>
	public delegate void _ResponseCallback(APIResponse r);
	
	public string Offset = "<SIGNING_SALT>";
	public string Server = "http://dux.example:10000";
	private string _ETag;

	/// <summary>
	/// Owned vehicles; AddLocalVehicle skips ids already present, and Awake seeds id 0.
	/// </summary>
	private List<LocalVehicle> _vehicles = new List<LocalVehicle>();
	/// <summary>
	/// Ids of bought items; /buyitem/ refuses an id already here, except custom paints, which it
	/// removes first so they can be bought again.
	/// </summary>
	private List<int> _items = new List<int>();
	/// <summary>
	/// Purchase ids seen by the /iap/ handler, each kept once.
	/// </summary>
	private List<string> _iaps = new List<string>();
	/// <summary>
	/// Session value copied from the first reply that carries a dux key and then added to each
	/// outgoing request dictionary that lacks one; being static, it outlives this component until
	/// ResetDux clears it.
	/// </summary>
	private static long _duxsession = 0;
	/// <summary>
	/// Time.time at the last send, or 0 once the reply coroutine resumes; read by WaitTime.
	/// </summary>
	private float _time;
    /// <summary>
    /// Static request counter; each send writes the current value into the rc key and then
    /// increments it, so the first request carries 0.
    /// </summary>
    private static int _reqcnt;

	private LocalPlayer _local;
	private GameDataProperties _data;

	private static APIManager _instance = null;
	public static APIManager Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// Holds Funds times 23; only the Funds setter writes it, so it is always a multiple of 23 and
	/// the getter's division is exact.
	/// </summary>
	private int _funds;
	private int _jobs;
	/// <summary>
	/// Booster expiry as an SSTools.Seconds() value; 0 or any past value means no booster.
	/// </summary>
	private int _boostersecs;
	private int _fundsearned;
	private int _fundsspent;

	/// <summary>
	/// True while the expiry lies in the future; /ad/ and /offer/ double their payouts while it
	/// holds, and /patient/ tests the same expiry directly.
	/// </summary>
	public bool Booster { get { return _boostersecs > SSTools.Seconds(); } }
	/// <summary>
	/// Example: setting Funds to 500 stores 11500 and reading gives 500 again. Amounts must stay
	/// below int.MaxValue / 23 (93,368,854) for the stored product to fit; FundsEarned and
	/// FundsSpent follow the same rule with 29 and 19.
	/// </summary>
	public int Funds { get { return _funds/23; } set { _funds = value*23; } }
	public int FundsEarned { get { return _fundsearned/29; } set { _fundsearned = value*29; } }
	public int FundsSpent { get { return _fundsspent/19; } set { _fundsspent = value*19; } }
	public int Jobs { get { return _jobs; } set { _jobs = value; } }
	/// <summary>
	/// These expose the live lists, not copies, so callers see later purchases and can change the
	/// state.
	/// </summary>
	public IList Items { get { return _items; } }
	public IList Vehicles { get { return _vehicles; } }

	/// <summary>
	/// Clears the session so the next reply carrying dux sets it again.
	/// </summary>
	public void ResetDux()
	{
		_duxsession = 0;
	}

	/// <summary>
	/// Applies a configured server URL, grants the starting 500 funds and the id 0 vehicle, and
	/// publishes the instance.
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		if (!string.IsNullOrEmpty(Globals.API_URL))
		{
			Server = Globals.API_URL;
		}

		Funds = 500;
		_vehicles.Add(new LocalVehicle(0,0,0,0f));
		_instance = this;
	}

	void Start()
	{
		// ProcessLocal reads the ad value and fuel price from _local and item data from _data, so
		// handlers depend on these being set here.
		_local = LocalPlayer.Instance();
		_data = GetComponent<GameDataProperties>();
	}

	void Update()
	{
	}

	/// <summary>
	/// Clears the static reference so Instance returns null after this object is destroyed.
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Seconds the pending request has been waiting, or 0 when none is pending; the reply coroutine
	/// zeroes _time when it resumes at the end of the frame.
	/// </summary>
	public float WaitTime
	{
		get { return _time>0 ? (Time.time-_time) : 0; }
	}

    /// <summary>
    /// Adds dux only when a session is known and the caller did not set one, then overwrites or
    /// adds rc with the next counter value; a null request skips both steps.
    /// </summary>
    public void SendRequest(string url, IDictionary request, _ResponseCallback callback, object context=null)
	{
		if (request!=null && _duxsession!=0 && !request.Contains("dux"))
			request.Add("dux",_duxsession);
        if (request != null)
        {
            if (request.Contains("rc")) request["rc"] = _reqcnt++;
            else request.Add("rc", _reqcnt++);            
        }
		_time = Time.time; StartCoroutine(_SendRequestLocal(Server,url,request,context,callback));
	}

    /// <summary>
    /// Same stamping as SendRequest, but the request record is marked as a post.
    /// </summary>
    public void PostRequest(string url, IDictionary post, _ResponseCallback callback, object context = null)
	{
		if (post!=null && _duxsession!=0 && !post.Contains("dux"))
			post.Add("dux",_duxsession);
        if (post != null)
        {
            if (post.Contains("rc")) post["rc"] = _reqcnt++;
            else post.Add("rc", _reqcnt++);            
        }
		_time = Time.time; StartCoroutine(_SendRequestLocal(Server,url,post,context,callback,true));
	}
	
	IEnumerator _SendRequest(string server, string url, IDictionary request, object context, _ResponseCallback callback, bool post=false)
	{
		APIRequest req = new APIRequest(url,request,post);
		url = server+Uri.EscapeUriString(url);
        var headers = new Dictionary<string,string>();
        headers.Add("Content-Type","text/plain");
		if (_ETag!=null) headers.Add("ETag",_ETag);
		byte[] postbytes = null;
		if (request!=null)
		{
			var md5 = SSTools.GetMD5(Offset+"SS"+MiniJSONSS.Json.Serialize(request)+Offset);
			var sb = SSTools.GetBase64dux(md5);
			var data = System.Text.Encoding.UTF8.GetBytes(MiniJSONSS.Json.Serialize(request));
			if (post)
			{
				postbytes = System.Text.Encoding.UTF8.GetBytes(MiniJSONSS.Json.Serialize(request));
                postbytes = System.Text.Encoding.UTF8.GetBytes("data=" + SSTools.GetBase64(postbytes));
				url = url+"?serial="+sb;
			}
			else
			{
				if (url.LastIndexOf("/")!=url.Length-1) url+="/";
				url = url+SSTools.GetBase64dux(data)+"/"+sb+"/";
			}
		}
		
		if (Globals.Beta) Debug.Log("APIManager: "+url+", send size="+url.Length);

		WWW w = new WWW(url,postbytes,headers);
		yield return w;

		_time = 0;

		if (!string.IsNullOrEmpty(w.error)) 
		{
			Dictionary<string,string> error_dict = new Dictionary<string, string>();
			error_dict.Add("status","fail");
			error_dict.Add("error","HTTP Error");
			error_dict.Add("errorLong",w.error);
			if (callback!=null) callback(new APIResponse(error_dict,context,callback,req));
			yield break;
		}

		string r = w.text;
		if (w.responseHeaders.ContainsKey("ETag"))
		{
			_ETag = w.responseHeaders["ETag"];
		}

		if (Globals.Beta) Debug.Log("APIManager: recv size=" + w.size + ", data=" + w.text);


        if (r != null && r.Length > 0)
        {
            APIResponse response = new APIResponse(MiniJSONSS.Json.Deserialize(r) as IDictionary, context, callback);
            if (_duxsession == 0 && response.Dict != null && response.Dict.Contains("dux")) _duxsession = SSTools.GetDictLong("dux", response.Dict);
            if (callback != null) callback(response);
        }
	}

    /// <summary>
    /// Waits until the end of the current frame, so the callback never runs inside the caller's own
    /// call, then answers from ProcessLocal.
    /// </summary>
    IEnumerator _SendRequestLocal(string server, string url, IDictionary request, object context, _ResponseCallback callback, bool post = false)
	{
		APIRequest req = new APIRequest(url,request,post);

		if (Globals.Beta) Debug.Log("APIManagerLocal: "+url+", send size="+url.Length);
		
		yield return new WaitForEndOfFrame();
		
		// Marks the request as no longer pending before the callback runs, so WaitTime reads 0
		// inside it.
		_time = 0;

		string r = ProcessLocal(url,request);
        if (Globals.Beta)
        {
            if (String.IsNullOrEmpty(r)) Debug.Log("APIManager: No response" + url);
            else Debug.Log("APIManager: recv size=" + r.Length + ", data=" + r);            
        }

		// A null or empty reply means no handler matched; the callback gets a fail status with
		// error Unimplemented, the URL as errorLong, and the request record attached.
		if (string.IsNullOrEmpty(r)) 
		{
			Dictionary<string,string> error_dict = new Dictionary<string, string>();
			error_dict.Add("status","fail");
			error_dict.Add("error","Unimplemented");
			error_dict.Add("errorLong",url);
			if (callback!=null) callback(new APIResponse(error_dict,context,callback,req));
			yield break;
		}
		
        if (r != null && r.Length > 0)
        {
            APIResponse response = new APIResponse(MiniJSONSS.Json.Deserialize(r) as IDictionary, context, callback);
            // Only the first dux value is kept; later replies cannot replace it until ResetDux.
            if (_duxsession == 0 && response.Dict != null && response.Dict.Contains("dux")) _duxsession = SSTools.GetDictLong("dux", response.Dict);
            if (callback != null) callback(response);
        }
	}

    /// <summary>
    /// Returns the JSON reply for the first handler whose fragment appears in the URL, or null if
    /// none matches. Each reply starts with status ok, and handlers switch it to fail; most also
    /// report the resulting funds.
    /// </summary>
    string ProcessLocal(string url, IDictionary d)
	{
		Dictionary<string, object> res = new Dictionary<string, object>();
		res.Add("status","ok");

		if (url.IndexOf("/buyvehicle/")>=0)
		{
			int itemid = SSTools.GetDictInt("itemid",d);
            VehicleProperties vp = _data.GetVehicle(itemid);
            // An already owned vehicle gets a bare ok reply with no funds or itemid, and nothing
            // is charged.
            if (!vp.Owned)
            {
                if (Funds >= vp.Price)
                {
                    // Charges the price, records the total spent for achievements, marks the
                    // vehicle data owned and adds a local vehicle with zeroed stats.
                    Funds -= vp.Price;
                    FundsSpent += vp.Price;
                    AchievementManager.Instance.Report("funds_spent", FundsSpent);
                    vp.Owned = true;
                    AddLocalVehicle(itemid);
                    AchievementManager.Instance.Report("vehicle_count", _vehicles.Count);
                }
                else
                {
                    res["status"] = "fail";
                    res.Add("error", "errNoFunds");
                }
                res.Add("funds", Funds);
                res.Add("itemid", itemid);
            }
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/buyitem/")>=0)
		{
			int itemid = SSTools.GetDictInt("itemid",d);
            int price = _data.GetItemPrice(itemid);
            object o = _data.GetItem(itemid);
            PaintProperties pp = o as PaintProperties;
            // Custom paint is dropped from the owned list first, so it passes the IsItem check and
            // can be bought and charged again each time.
            if (pp!=null && pp.Custom) _items.Remove(itemid);
            // As with /buyvehicle/, an already owned item gets a bare ok reply.
            if (!IsItem(itemid))
            {
                if (Funds >= price)
                {
                    Funds -= price;
                    FundsSpent += price;
                    AchievementManager.Instance.Report("funds_spent", FundsSpent);
                    if (pp != null && pp.Custom) AchievementManager.Instance.Report("custom_color", true);
                    AccessoryProperties ap = o as AccessoryProperties;
                    if (ap != null && ap.Type == AccessoryType.eBeacons) AchievementManager.Instance.Report("beacons", true);
                    _items.Add(itemid);
                }
                else
                {
                    res["status"] = "fail";
                    res.Add("error", "errNoFunds");
                }
                res.Add("funds", Funds);
                res.Add("itemid", itemid);
            }
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/introduce/")>=0)
		{
			// Except for funds, jobs, items, vehicles and iap, these fields are fixed values.
			res.Add("funds",Funds);
			res.Add("jobs",Jobs);
			res.Add("token","token");
			res.Add("advalue",100);
			res.Add("fuelprice",1.195f);
			res.Add("statserial","statserial");
			res.Add("secure",true);
			res.Add("timeofday",0.25f);
			res.Add("daylength",1200);
			res.Add("savekey","savekey");
			res.Add("items",_items);
			res.Add("vehicles",SerializeVehicles());
			res.Add("iap",_iaps);
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/getsave/")>=0)
		{
			res.Add("savekey","savekey");
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/putsave/")>=0)
		{
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/save/")>=0)
		{
			if (d.Contains("name")) res.Add("name",d["name"]);
			res.Add("id",0);
			if (d.Contains("uniqueid")) res.Add("uniqueid",d["uniqueid"]);
			res.Add("savekey","savekey");
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/iap/")>=0)
		{
			string iapid = SSTools.GetDictString("iapid",d);
			// Each purchase id is recorded once, but the switch below applies its effect on every
			// call.
			if (!_iaps.Contains(iapid)) _iaps.Add(iapid);
			
			switch (iapid)
			{
			case "com.jallerel.eas.12k":
				Funds+=12000;
				break;
			case "com.jallerel.eas.30k":
				Funds+=30000;
				break;
			case "com.jallerel.eas.100k":
				Funds+=100000;
				break;
			case "com.jallerel.eas.b1":
					// Booster packs extend rather than replace: the remaining seconds are kept
					// (never negative) and a fixed span is added from now. Example: with 100
					// seconds left at time T, the new expiry is T + 100 + 86400.
					int secs = _boostersecs - SSTools.Seconds();
					if (secs < 0) secs = 0;
					_boostersecs = secs + SSTools.Seconds() + 86400;
					break;
			case "com.jallerel.eas.b7":
					int secs2 = _boostersecs - SSTools.Seconds();
					if (secs2 < 0) secs2 = 0;
					_boostersecs = secs2 + SSTools.Seconds() + 604800;
					break;
			case "com.jallerel.eas.b30":
					int secs3 = _boostersecs - SSTools.Seconds();
					if (secs3 < 0) secs3 = 0;
					_boostersecs = secs3 + SSTools.Seconds() + 2592000;
					break;
			}
			
			res.Add("iapid",iapid);
			res.Add("funds",Funds);
			res.Add("items",_items);
			res.Add("vehicles",SerializeVehicles());
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/refundiap/")>=0)
		{
			// Only reports the owned items and vehicles; no state changes.
			res.Add("items",_items);
			res.Add("vehicles",SerializeVehicles());
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/stats/")>=0)
		{
			// Adds the trip distance and fuel to the vehicle with the given vid; an unknown vid
			// changes nothing but still answers ok.
			IDictionary stats = d["stats"] as IDictionary;
			int distance = SSTools.GetDictInt("distance",stats);
			float fuel = SSTools.GetDictFloat("fuel",stats);
			int vid = SSTools.GetDictInt("vid",stats);
			
			LocalVehicle v = GetLocalVehicle(vid);
			if (v!=null)
			{
				v._distance+=distance;
				v._fuel+=fuel;
			}
			
			res.Add("statserial","statserial");
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/rate/")>=0)
		{
			// Rating pays five times the player's ad value.
			Funds+=5*_local.AdValue;
			res.Add("funds",Funds);
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/ad/")>=0)
		{
			int usead = Booster ? _local.AdValue*2 : _local.AdValue;
			// With consume set, no funds are added and the reply only reports funds and token.
			if (!SSTools.GetDictBool("consume",d)) Funds+=usead;
			res.Add("funds",Funds);
			res.Add("token","token");
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/pay/")>=0)
		{
			int amount = SSTools.GetDictInt("amount",d);
			// A negative amount fails without an error key; an amount above the funds fails with
			// errNoFunds and leaves funds unchanged.
			if (amount >= 0)
			{
                if (Funds >= amount)
                {
                    Funds -= amount;

                    res.Add("funds", Funds);
                    res.Add("token", "token");
                }
                else
                {
                    res["status"] = "fail";
                    res.Add("error", "errNoFunds");
                }
			}
			else
			{
				res["status"] = "fail";
			}
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/offer/")>=0)
		{
			int type = SSTools.GetDictInt("type",d);
			// Only type 1 pays, the same amount as a watched ad; other types just echo type and
			// funds.
			if (type == 1)
			{
				Funds+=Booster ? _local.AdValue*2 : _local.AdValue;
			}
			
			res.Add("type",type);
			res.Add("funds",Funds);
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/buyfuel/")>=0)
		{
			int amount = SSTools.GetDictInt("amount",d);
			bool useFunds = SSTools.GetDictBool("funds",d);
			if (useFunds)
			{
				// Fuel is priced per 1000 units and truncated. Example: FuelPrice 1.195 and amount
				// 5000 give 5.975, so the price is 5. Amount 500 gives 0.5975, so the price is 0,
				// the amount is forced to 0, and the request fails with errAmount.
				int price = (int)(_local.FuelPrice * amount / 1000.0);
				if (price < 0) price = 0;
				if (price == 0) amount = 0;
				if (price > 0 && amount > 0)
				{
					if (price <= Funds)
					{
						Funds-=price;
						res.Add("funds",Funds);
						res.Add("amount",amount);
					}
					else
					{
						res.Add("error","errNoFunds");
						res["status"] = "fail";
					}
				}
				else
				{
					res.Add("error","errAmount");
					res["status"] = "fail";
				}
			}
			else
			{
				// Without the funds flag, nothing is charged and the amount is echoed.
				res.Add("funds",Funds);
				res.Add("amount",amount);
			}
			return MiniJSONSS.Json.Serialize(res);
		}
		else if (url.IndexOf("/patient/")>=0)
		{
			int vid = SSTools.GetDictInt("vid",d);
			int nr = SSTools.GetDictInt("nr",d);

			LocalVehicle v = GetLocalVehicle(vid);
			PatientObjectData pod = _data.GetPatientObjectDataNum(nr);

			int seconds = SSTools.Seconds();

			// An unknown vid earns nothing; the reply still reports booster, funds and total jobs.
			if (v!=null)
			{
				v._jobs++;
				Jobs++;
				// Example: LifeSupport 50 and Category 2 give round(50 × 0.8) = 40.
				int refund = Mathf.RoundToInt(pod.LifeSupport * (0.4f + pod.Category*0.2f));

    			// Random.Range with ints excludes the upper bound, so the factor is 45 to 54.
    			// Example: factor 50, Category 2 and LastGPSDistance 10 give 160, and bonus = 160
    			// × 75 / 100 = 120.
    			int basecost = (UnityEngine.Random.Range(45,55)*pod.Category + pod.LastGPSDistance*6);
				int bonus = basecost * 75 / 100;
				
				
				// An active booster doubles both parts: 40 and 120 become 80 and 240.
				if (_boostersecs > seconds)
				{
					refund*=2;
					bonus*=2;
				}
				else
				{
					_boostersecs = 0;
					float looky = UnityEngine.Random.value;
					// Jobs was already incremented, so on the second job the roll is forced to
					// 0.17, above every threshold, and no booster is granted.
					if (Jobs==2) looky = 0.17f;
					// Otherwise about 2.5% of rolls give 15 minutes, the next 2.5% give 10 minutes
					// and the next 5% give 5 minutes; nbooster reports the minutes.
					if (looky <= 0.025f)
					{
						_boostersecs = seconds + 60*15;
						res.Add("nbooster",15);
					}
					else
					if (looky <= 0.05f)
					{
						_boostersecs = seconds + 60*10;
						res.Add("nbooster",10);
					}
					else
					if (looky <= 0.1f)
					{
						_boostersecs = seconds + 60*5;
						res.Add("nbooster",5);
					}
				}
				Funds+=bonus+refund;
				FundsEarned+=bonus+refund;
                AchievementManager.Instance.Report("funds_earned", FundsEarned);
    			res.Add("patients",v._jobs);
				res.Add("bonus",refund);
			}
			
			res.Add("booster",_boostersecs);
			res.Add("funds",Funds);
			res.Add("total_patients",Jobs);
			return MiniJSONSS.Json.Serialize(res);
		}
		
		// No handler matched; _SendRequestLocal turns this into an Unimplemented failure.
		return null;
	}
	
	/// <summary>
	/// Writes the state under the keys Deserialize reads, with funds totals unscaled through their
	/// properties; items and iap are the live lists, not copies.
	/// </summary>
	public IDictionary Serialize()
	{
		Dictionary<string, object> res = new Dictionary<string, object>();
		res.Add("funds",Funds);
		res.Add("jobs",Jobs);
		res.Add("booster",_boostersecs);
		res.Add("total_funds",FundsEarned);
		res.Add("funds_spent",FundsSpent);
		res.Add("items",_items);
		List<object> l = new List<object>();
		foreach (LocalVehicle v in _vehicles)
		{
			l.Add(v.Serialize());
		}
		res.Add("vehicles",l);
		res.Add("iap",_iaps);
		return res;
	}
	
	/// <summary>
	/// Scalars are always overwritten; each list is replaced only when its key is present, so a
	/// missing vehicles key keeps the current vehicles.
	/// </summary>
	public void Deserialize(IDictionary d)
	{
		Funds = SSTools.GetDictInt("funds",d);
		Jobs = SSTools.GetDictInt("jobs",d);
		_boostersecs = SSTools.GetDictInt("booster",d);
		FundsEarned = SSTools.GetDictInt("total_funds",d);
		FundsSpent = SSTools.GetDictInt("funds_spent",d);
		
		if (d.Contains("vehicles"))
		{
			_vehicles.Clear();
			IList l = d["vehicles"] as IList;
			foreach (object o in l)
			{
				_vehicles.Add(new LocalVehicle(o as IList));
			}
		}
		if (d.Contains("items"))
		{
			_items.Clear();
			IList l = d["items"] as IList;
			foreach (object o in l)
			{
				// Each item must be a boxed long; unboxing any other type throws.
				_items.Add((int)(long)o);
			}
		}
		if (d.Contains("iap"))
		{
			_iaps.Clear();
			IList l = d["iap"] as IList;
			foreach (object o in l)
			{
				_iaps.Add(o as string);
			}
		}
	}
	
	
	/// <summary>
	/// Ignores an id already present, keeping one entry per vehicle id.
	/// </summary>
	private void AddLocalVehicle(int id)
	{
		for (int i = 0; i < _vehicles.Count; ++i)
		{
			if (_vehicles[i]._id == id) return;
		}
		_vehicles.Add(new LocalVehicle(id,0,0,0f));
	}
	
	private void RemoveLocalVehicle(int id)
	{
		for (int i = 0; i < _vehicles.Count; ++i)
		{
			if (_vehicles[i]._id == id) 
			{
				_vehicles.RemoveAt(i);
				return;
			}
		}
	}
	
	/// <summary>
	/// Linear search by id; returns null when absent, which callers check.
	/// </summary>
	private LocalVehicle GetLocalVehicle(int id)
	{
		for (int i = 0; i < _vehicles.Count; ++i)
		{
			if (_vehicles[i]._id == id) return _vehicles[i];
		}
		return null;
	}
	
	private bool IsItem(int id)
	{
		for (int i = 0; i < _items.Count; ++i)
		{
			if (_items[i] == id) return true;
		}
		return false;
	}
	
	private IList SerializeVehicles()
	{
		List<object> l = new List<object>();
		foreach (LocalVehicle v in _vehicles)
		{
			l.Add(v.Serialize());
		}
		return l;
	}

}

/// <summary>
/// Wraps a decoded reply dictionary with the caller's context and callback, copying the known keys
/// into fields at construction.
/// </summary>
public class APIResponse
{
	/// <summary>
	/// dict must not be null, since Contains is called on it. A missing key, or one holding a
	/// non-string value, leaves the matching field null; Data takes any type. In the local path the
	/// request record is attached only to Unimplemented failures.
	/// </summary>
	public APIResponse(IDictionary dict, object context, APIManager._ResponseCallback callback=null, APIRequest req=null)
	{
		_request = req;

		_dict = dict;
		_context = context;
		_callback = callback;
		if (_dict.Contains("status")) _status = _dict["status"] as string;
		if (_dict.Contains("action")) _action = _dict["action"] as string;
		if (_dict.Contains("data")) _data = _dict["data"];
		if (_dict.Contains("error")) _error = _dict["error"] as string;
		if (_dict.Contains("errorLong")) _error_description = _dict["errorLong"] as string;
		if (_dict.Contains("token")) _token = _dict["token"] as string;
	}

	public APIRequest Request { get { return _request; } }
	public APIManager._ResponseCallback Callback { get { return _callback; } }
	public IDictionary Dict { get { return _dict; } }
	public string Action { get { return _action; } }
	public object Data { get { return _data; } }
	public string Error { get { return _error; } }
	public string ErrorDescription { get { return _error_description; } }
	public string Status { get { return _status; } }
	public string Token { get { return _token; } }
	public object Context { get { return _context; } }

	/// <summary>
	/// Only the exact string ok counts; a missing status gives false.
	/// </summary>
	public bool IsResponseSuccess()
	{
		return _status == "ok";
	}

	private IDictionary _dict;
	private string _status;
	private string _action;
	private string _error;
	private string _error_description;
	private object _data;
	private string _token;
	private object _context;

	private APIRequest _request;
	private APIManager._ResponseCallback _callback;
}

/// <summary>
/// Records what was sent; Data is the same dictionary the caller passed, including the dux and rc
/// keys added before sending.
/// </summary>
public class APIRequest
{
	public APIRequest(string url, IDictionary data, bool post)
	{
		_url = url;
		_data = data;
		_post = post;
	}

	public string Url { get { return _url; } }
	public IDictionary Data { get { return _data; } }
	public bool Post { get { return _post; } }

	private IDictionary _data;
	private string _url;
	private bool _post;
}
