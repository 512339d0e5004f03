/*
 * Keeps one shared player record of settings, play time, profile, unlocked items, purchases and
 * funds, and moves it to and from storage. Save builds a dictionary with PrepareSaveData and
 * serializes it to JSON. It hashes the plain JSON as the serial, encrypts the JSON under "SS" plus
 * the profile's unique id, and writes all three to PlayerPrefs. When Services is set, it also
 * sends them to a Google Play Games saved game. LoadCloudSaveGame should finish, as
 * ServiceInitializeCompleted shows, before Load, so that Load can keep whichever copy has more
 * TotalPlayTime. Every successful load ends in LoadFromString.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic; 
using System.Security.Cryptography;
using MiniJSONSS;

/// <summary>
/// Reached only through Instance(); the private constructor gives the one instance a guest profile
/// with a random unique id.
/// </summary>
public class LocalPlayer
{
	// Vehicle shown at the start
	public int VehicleID = 0;
	
	// Has the user rated
	public bool Rated = false;
	
	public GearboxType Gearbox = GearboxType.eAutomatic;
	
	// Sound fx volume
	public float SoundFxVolume = 0.4f;
	
	// Music volume
	public float MusicVolume = 0.4f;
	
	// Camera default
	public int DriveCam = 2;
	
	// True - Time will progress, false static at time of day.
	public bool RealGameplay = true; 
	
	// Control the traffic
	public bool Traffic = true;
	
	// Start pos
	public string Spawn = "0_2 IWNorth";
	
	// Day, dusk, night
	public int DayNightType = 0;
	
	// Off, normal, heavy
	public int RainMode = 0;
	
	// Off, normal, heavy
	public int ShadowMode = 0;
	
	// Off, normal, low
	public int MirrorMode = 0;
	
	// Steering sensitivity
	public float SSensitivity = 1.0f;
	
	// Alpha, Beta, Gamma
	public InputMode InputMode = InputMode.eTilt;
	
	// Time of the day from 0 - 1
	public float TimeOfDay = 0.5f;
	
	// Day length in seconds
	public int DayLength = 1200;
	
	public float TimeStart;
	public int TotalMileage;
	public float TotalFuelConsumed;
	public string Token;
	/// <summary>
	/// Gates both the cloud write in Save and the cloud comparison in Load.
	/// </summary>
	public bool Services;
	public int Patients;
	public int AdValue;
	/// <summary>
	/// Filled from the "Version" entry of whichever save was loaded.
	/// </summary>
	public string SaveGameVersion;
	/// <summary>
	/// Its default value is treated like eHigh when shadows or mirrors are on auto.
	/// </summary>
	public Quality GameQuality;
	public float FuelPrice = 1.0f;
	public float SuppressantPrice = 1.56f;
	public int AdConf = 1;
	
	// How much money they have
	private int _funds;
	
	// Use predefined time
	public bool SaveGameLoaded = false;
	
	// Initial time load the ad
	public bool LoadAdOnLevelLoad = false;
	
	// Every time we save to PlayerPrefs write a string that gives us percentage integrity
	// when we load check to see if it's still correct
	// Also include version which allows us any upgrade required
	
	// This is the devices uniqueid not the Player
	protected string _deviceid = null;
	
	// Profile data from the server
	protected Profile _activeProfile;
	
	// Total amount of seconds this user has played the game
	protected int _totalPlayTime = 0;
	
	public bool ServerSaved = true;
	
	// Local instance to the class 
	private static LocalPlayer _instance;
	
	// Singleton
	private LocalPlayer()
	{
		// Create a unique id for this user
		_activeProfile = CreateNewProfile();
		// Sixteen bytes from the system cryptographic generator, turned into hex, become the
		// unique id that later keys save encryption.
		byte[] md5 = new byte[16];
		using(RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
		{
			rng.GetBytes(md5);
		}
		_activeProfile.UniqueId = SSTools.GetHexString(md5);
		_ads = new AdsManager();
	}
	
	/// <summary>
	/// Held as 29 times the value and divided back on read, so setting 150 stores 4350 and reads
	/// 150; values above about 74 million overflow when multiplied.
	/// </summary>
	public int Funds
	{
		get { return _funds/29; }
		set { _funds = value*29; }
	}
	
	public string DeviceID
	{
		// Made lazily on first read unless LoadFromString already set _deviceid from a save, so
		// the id stays stable only once it has been saved and reloaded.
		get {
			if(_deviceid == null)
			{
				byte[] md5 = new byte[16];
				using(RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
				{
					rng.GetBytes(md5);
				}
				_deviceid = SSTools.GetHexString(md5);
			}
			
			return _deviceid;
		}
	}
	
	public int TotalPlayTimeSeconds
	{
		// Adds the seconds since app start to the total loaded from the save; loaded 3600 plus
		// 125.4 running rounds to 3725.
		get { return Mathf.RoundToInt(_totalPlayTime+Time.realtimeSinceStartup); }
	}
	
	public TimeSpan TotalPlayTime
	{
		get { return TimeSpan.FromSeconds(TotalPlayTimeSeconds); }
	}
	
	private AdsManager _ads;
	public AdsManager Ads { get { return _ads; }}
	
	public bool Online
	{
		// True whenever Token holds any text.
		get { return !string.IsNullOrEmpty(Token); }
	}
	
	/// <summary>
	/// Builds the single instance on the first call and returns the same one afterwards.
	/// </summary>
	public static LocalPlayer Instance()
	{
		if(_instance == null)
			_instance = new LocalPlayer();
		return _instance;
	}
	
	/// <summary>
	/// Queue of store products waiting to be handled; every access locks the list itself.
	/// </summary>
	protected List<UnityEngine.Purchasing.Product> _purchases = new List<UnityEngine.Purchasing.Product>();
	protected List<UnityEngine.Purchasing.Product> _refunds = new List<UnityEngine.Purchasing.Product>();
	
	// Dict containing all upnlocked items.
	protected Dictionary<int,bool> _items = new Dictionary<int, bool>();
	/// <summary>
	/// Only the presence of a key matters, since every stored value is true.
	/// </summary>
	public bool IsItem(int id)
	{
		return _items.ContainsKey(id);
	}
	public void AddItem(int id)
	{
		// Adding an id already present does nothing, so repeated unlocks are harmless.
		if(!IsItem(id))
		{
			_items.Add(id, true);
		}
	}
	public void RemoveItem(int id)
	{
		if(IsItem(id))
		{
			_items.Remove(id);
		}
	}
	public void ClearItems()
	{
		_items.Clear();
	}

	//  Dictionary containing all unlocked IAPs.
	protected Dictionary<string,bool> _iaps = new Dictionary<string, bool>();
	/// <summary>
	/// Ignores an id that is already recorded; IsAds reads only this dictionary.
	/// </summary>
	public void AddIap(string iapid)
	{
		if(!_iaps.ContainsKey(iapid))
		{
			_iaps.Add(iapid, true);
		}
	}
	public bool IsIap(string iapid)
	{
		return _iaps.ContainsKey(iapid);
	}
	public void ClearIap()
	{
		_iaps.Clear();
	}
	
	//  Dictionary containing all free unlocked IAPs.
	protected Dictionary<string,bool> _freeiaps = new Dictionary<string, bool>();
	/// <summary>
	/// Kept apart from _iaps, so free unlocks never switch off ads.
	/// </summary>
	public void AddFreeIap(string iapid)
	{
		if(!_freeiaps.ContainsKey(iapid))
		{
			_freeiaps.Add(iapid, true);
		}
	}
	public bool IsFreeIap(string iapid)
	{
		return _freeiaps.ContainsKey(iapid);
	}
	public void ClearFreeIap()
	{
		_freeiaps.Clear();
	}
	
	// Create a guest profile
	public Profile CreateNewProfile()
	{
		// Sets no unique id, so UniqueId reads null until the constructor or a loaded profile
		// supplies one.
		return new Profile( new Dictionary<string, System.Object>() { { "name", "Fire Engine I" }, { "id", -1 }, { "token", string.Empty } });
	}
	
	public Profile ActiveProfile
	{
		get { return _activeProfile; }
		set { _activeProfile = value; }
	}
	
	/// <summary>
	/// Booleans become 1 or 0 because LoadFromString compares them with 1. The optional settings
	/// are written only when they differ from their defaults, and LoadFromString then leaves a
	/// field as it is when its key is missing.
	/// </summary>
	private Dictionary<string, object> PrepareSaveData(GameDataProperties gdp)
	{				
		// Collect the data
		Dictionary<string, System.Object> data = new Dictionary<string, System.Object>();
		data.Add("Version", Globals.VERSION); // Version
		data.Add("MusicVolume", MusicVolume);
		data.Add("SoundFxVolume", SoundFxVolume);
		data.Add("VehicleID", VehicleID);
		data.Add("InputMode", (int)InputMode);
		data.Add("Quality", (int)GameQuality);
		data.Add("Gearbox", (int)Gearbox);
		data.Add("Rated", Rated ? 1 : 0);
		data.Add("DriveCam", DriveCam);
		data.Add("Spawn", Spawn);
		data.Add("Traffic", Traffic ? 1:0);
		data.Add("DeviceID", DeviceID);
		// This value is what Load compares against the cloud copy to pick the longer-played save.
		data.Add("TotalPlayTime", TotalPlayTimeSeconds);
		
		if(SSensitivity != 1.0f)
			data.Add("Steering", SSensitivity);
		
		if(DayNightType != 0)
			data.Add("DayNightType", DayNightType);
		
		if(RainMode != 0)
			data.Add("RainMode", RainMode);
				
		if(ShadowMode != 0)
			data.Add("ShadowMode", ShadowMode);
		
		if(MirrorMode != 0)
			data.Add("MirrorMode", MirrorMode);
		
		// Profile data
		data.Add("Profile", _activeProfile.Dict);
		
		// Licence systems / APIs
		data.Add("LS", APIManager.Instance.Serialize()); // Copy by reference
		data.Add("AM", AchievementManager.Instance.Serialize()); // Copy by reference
		
		// GameData
		data.Add("GameData", gdp.Data);
		return data;
	}
	
	// Save the data to the PlayerPrefs
	public void Save(GameDataProperties gdp)
	{
		// Builds the dictionary, serializes it, checksums it, encrypts it, writes PlayerPrefs and
		// then, if enabled, starts the cloud write.
		Dictionary<string, System.Object> data = PrepareSaveData(gdp);
		string json = MiniJSONSS.Json.Serialize(data);
		
		// Create checksum
		byte[] md5 = SSTools.GetMD5(json);
		string serial = SSTools.GetBase64(md5);
		
		if(!string.IsNullOrEmpty(ActiveProfile.UniqueId))
		{
			// The key combines "SS" with the unique id, which is also stored unencrypted so a
			// loader can rebuild the key before reading the profile.
			json = SSTools.Encrypt(json, "SS" + ActiveProfile.UniqueId, md5);
		}
		else
		{
			
			Debug.Log("Save with no Uniqueid");
			// This should only occur for new profiles
			json = SSTools.Encrypt(json, "SS", md5);
		}
		// If encryption yields null, nothing is written, neither locally nor to the cloud.
		if(json == null)
			return; // Something went wrong!
		
		// Save to PlayerPrefs
		PlayerPrefs.SetString("save", json);
		PlayerPrefs.SetString("serial", serial);
		PlayerPrefs.SetString("uniqueid", ActiveProfile.UniqueId);
		PlayerPrefs.Save();
		
		// Save to Google Play Services
		if(Services)
		{
			// A non-null _savebin means a cloud write is still running; this save then stays local
			// only, and the next Save after the callback clears it will upload.
			if(_savebin != null)
			{
				Debug.Log ("GooglePlayServices Cloud save in progress!");
				return; // Wait for this snapshot to complete
			}
			
			Dictionary<string, System.Object> gsdata = new Dictionary<string, System.Object>();
			gsdata.Add("save", json);
			gsdata.Add("serial", serial);
			gsdata.Add("uniqueid", ActiveProfile.UniqueId);
			// The cloud blob is the UTF-8 JSON of the same three strings written to PlayerPrefs.
			_savebin = System.Text.Encoding.UTF8.GetBytes(MiniJSONSS.Json.Serialize(gsdata)); 
						
			GooglePlayGames.BasicApi.SavedGame.ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
			// Opens the fixed slot with longest-playtime conflict resolution; the write continues
			// in OnSaveGameOpened.
			savedGameClient.OpenWithAutomaticConflictResolution("EAS.save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, OnSaveGameOpened);
		}
	}
	
	/// <summary>
	/// On success it commits _savebin with the current total play time, which the longest-playtime
	/// rule uses to choose between copies. On failure it clears _savebin so a later Save can try
	/// again.
	/// </summary>
	void OnSaveGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		Debug.Log("OnSaveGameOpened: " + status.ToString());
		
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
        {
			GooglePlayGames.BasicApi.SavedGame.ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
			var builder = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder();
			builder = builder.WithUpdatedPlayedTime(TotalPlayTime).WithUpdatedDescription("Saved game at " + DateTime.Now);
			GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate updatedMetadata = builder.Build();
			savedGameClient.CommitUpdate(game, updatedMetadata, _savebin, OnSaveGameWritten);
		}
		else
			_savebin = null;
    }
    public void OnSaveGameWritten (GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
    {
        // handle results
		Debug.Log("OnSaveGameWritten: " + status.ToString());
		// Cleared whatever the status, which frees the next Save to upload.
		_savebin = null;
    }
	
	/// <summary>
	/// Opens the slot, then OnLoadGameOpened calls LoadGameData, which reads the bytes into
	/// OnSaveGameDataRead. Every branch of that chain sets ServiceInitializeCompleted.
	/// </summary>
	public void LoadCloudSaveGame()
	{
		GooglePlayGames.BasicApi.SavedGame.ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.OpenWithAutomaticConflictResolution("EAS.save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork, GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, OnLoadGameOpened);
	}
	void OnLoadGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		Debug.Log("OnLoadGameOpened: " + status.ToString());
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
        {
			LoadGameData(game);
		}
		else
			ServiceInitializeCompleted = true;
	}
	void LoadGameData(GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		GooglePlayGames.BasicApi.SavedGame.ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.ReadBinaryData(game, OnSaveGameDataRead);
    }
	/// <summary>
	/// Repeats the local checks on the cloud blob: non-empty data, a JSON object, a serial,
	/// successful decryption and a matching hash. ServiceSavedData is set only when all of them
	/// pass.
	/// </summary>
	public void OnSaveGameDataRead (GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] bin)
    {
        // handle data.
		Debug.Log ("OnSaveGameDataRead: " + status.ToString());
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
        {
			if(bin == null || bin.Length == 0)
			{
				ServiceInitializeCompleted = true;
				return;
			}
						
			object o = MiniJSONSS.Json.Deserialize( System.Text.Encoding.UTF8.GetString(bin, 0, bin.Length) );
			IDictionary idict = o as IDictionary;
			if(idict == null)
			{
				ServiceInitializeCompleted = true;
				return;
			}
			
			string svdata = SSTools.GetDictString("save", idict);
			string svms = SSTools.GetDictString("serial", idict);
			string uid = SSTools.GetDictString("uniqueid", idict);
			
			if(svms.Length == 0)
			{
				ServiceInitializeCompleted = true;
				return;
			}
			
			if(String.IsNullOrEmpty(uid))
				svdata = SSTools.Decrypt(svdata , "SS", SSTools.GetBytes(svms) );
			else
				svdata = SSTools.Decrypt(svdata , "SS" + uid, SSTools.GetBytes(svms) );

			if(svdata == null)
			{
				ServiceInitializeCompleted = true;
				return;
			}
			
			// Rehashes the decrypted JSON; a mismatch means the wrong key or changed data, and the
			// copy is dropped.
			byte[] md5 = SSTools.GetMD5(svdata);
			string ms = SSTools.GetBase64(md5);
			if(ms != svms)
			{
				ServiceInitializeCompleted = true;
				return;
			}
			
			ServiceSavedData = svdata;
			ServiceInitializeCompleted = true;
		}
		else
		{
			ServiceInitializeCompleted = true;
		}
    }

	private byte[] _savebin = null;
	/// <summary>
	/// Holds the decrypted cloud JSON for Load; it stays null when no valid cloud copy was found.
	/// </summary>
	public string ServiceSavedData = null;
	/// <summary>
	/// Set true on every outcome of the cloud read, so callers can wait on it before calling Load.
	/// </summary>
	public bool ServiceInitializeCompleted = false;
	
	// Reads the data from persistance, if available
	public bool Load(GameDataProperties gdp) 
	{		
		int playtime = 0;
		if((Services) && (!string.IsNullOrEmpty(ServiceSavedData)) )
		{
			Dictionary<string, object> srvData = Json.Deserialize(ServiceSavedData) as Dictionary<string, object>;
			if(srvData.ContainsKey("TotalPlayTime"))
				playtime = SSTools.GetDictInt("TotalPlayTime", srvData); 
		}
	
		if(LoadFromLocal(gdp))
		{			
			// _totalPlayTime here is the value LoadFromLocal has just read from the local save.
			if(_totalPlayTime < playtime)
			{
				// Save game on the server is the longest
				return LoadFromString(ServiceSavedData, gdp);
			}
			return true;
		}
		if(playtime > 0)
			return LoadFromString(ServiceSavedData, gdp);
		
		return false;
	}

	/// <summary>
	/// Returns false when there is no save, the serial is empty, decryption returns null or the
	/// hash does not match.
	/// </summary>
	private bool LoadFromLocal(GameDataProperties gdp)
	{
		if(!PlayerPrefs.HasKey("save"))
		{
			return false;
		}
			
		string savedata = PlayerPrefs.GetString("save");
		string serial = PlayerPrefs.GetString("serial");
		string uniqueid = PlayerPrefs.GetString("uniqueid");
		if(serial.Length == 0)
			return false;
		
		if(String.IsNullOrEmpty(uniqueid))
			savedata = SSTools.Decrypt(savedata , "SS", SSTools.GetBytes(serial) );
		else
			savedata = SSTools.Decrypt(savedata , "SS" + uniqueid, SSTools.GetBytes(serial) );
		
		
		if(savedata == null)
			return false;

		// Verify checksum against a hashed serial
		byte[] md5 = SSTools.GetMD5(savedata);
		string ms = SSTools.GetBase64(md5);
		if(ms != serial) 
		{
			// If the md5 calculated from the savegame does not match then decline.
			return false;
		}
		
		// Load game data from string
		return LoadFromString(savedata, gdp);		
	}
	
	/// <summary>
	/// Expects "savekey", "save" and "ss" entries. The checksum is offset + "SS" + json + offset,
	/// the same form GetSaveSerial builds with key "SS". Only a match stores the save key in the
	/// profile and loads the data.
	/// </summary>
	public bool LoadServerSave(IDictionary data, GameDataProperties gdp, string offset)
	{
		// security key
		string skey = data[ "savekey" ] as string;
		
		// Server data
		string svdata = data[ "save" ] as string;
		if(!string.IsNullOrEmpty(svdata))
		{
			// serial
			string sss =  data[ "ss" ] as string;
			
			byte[] b = SSTools.GetBytes(svdata);
			svdata = System.Text.Encoding.UTF8.GetString(b, 0, b.Length);
			string serial = SSTools.GetBase64(SSTools.GetMD5( offset + "SS" + svdata + offset ));
			if(serial == sss)
			{
				ActiveProfile.SaveKey = skey;
				return LoadFromString(svdata, gdp);
			}
		}
		
		// Failed
		return false;
	}
		
	/// <summary>
	/// Returns false only when the text is not a JSON object. Settings always written by
	/// PrepareSaveData are read without a check, while optional ones keep their current values when
	/// missing.
	/// </summary>
	private bool LoadFromString(string data, GameDataProperties gdp)
	{		
		// Decode JSON
		object o = Json.Deserialize(data);
		Dictionary<string, object> idict = o as Dictionary<string, object>;
		if(idict == null)
			return false;
		
		// Game settings
		SaveGameVersion = SSTools.GetDictString("Version", idict);
		MusicVolume = SSTools.GetDictFloat("MusicVolume", idict);
		SoundFxVolume = SSTools.GetDictFloat("SoundFxVolume", idict);
		VehicleID = SSTools.GetDictInt("VehicleID", idict);
		InputMode = (InputMode)SSTools.GetDictInt("InputMode", idict);
		Gearbox = (GearboxType)SSTools.GetDictInt("Gearbox", idict);
		GameQuality = (Quality)SSTools.GetDictInt("Quality", idict);
		if(idict.ContainsKey("Spawn"))
			Spawn = SSTools.GetDictString("Spawn", idict);
		int val = SSTools.GetDictInt("Rated", idict);
		Rated =  val == 1 ? true : false;
		
		if(idict.ContainsKey("Traffic"))
		{
			val = SSTools.GetDictInt("Traffic", idict);
			Traffic =  val == 1 ? true : false;
		}
		
		DriveCam = SSTools.GetDictInt("DriveCam", idict);
		if(idict.ContainsKey("Steering"))
			SSensitivity = SSTools.GetDictFloat("Steering", idict);
		
		if(idict.ContainsKey("DayNightType"))
			DayNightType = SSTools.GetDictInt("DayNightType", idict);
		if(idict.ContainsKey("RainMode"))
			RainMode = SSTools.GetDictInt("RainMode", idict);
		
		if(idict.ContainsKey("ShadowMode"))
			ShadowMode = SSTools.GetDictInt("ShadowMode", idict);
		
		if(idict.ContainsKey("MirrorMode"))
			MirrorMode = SSTools.GetDictInt("MirrorMode", idict);
		
		if(idict.ContainsKey("DeviceID"))
			_deviceid = SSTools.GetDictString("DeviceID", idict);
		
		if(idict.ContainsKey("TotalPlayTime"))
			_totalPlayTime = SSTools.GetDictInt("TotalPlayTime", idict);
			
		// Profile
		if(idict.ContainsKey("Profile"))
		{
			// Replaces the profile with the loaded dictionary, so the unique id used for later
			// encryption now comes from the save.
			_activeProfile = new Profile(idict["Profile"] as IDictionary);
		}
		
		// GameData
		if(idict.ContainsKey("GameData"))
		{
			// gdp receives the deserialized object as it is.
			gdp.Data = idict["GameData"];
		}
		
		
		// Licence system
		if( idict.ContainsKey("LS"))
		{
			// Licence data is applied only when an APIManager instance exists.
			if(APIManager.Instance != null)
				APIManager.Instance.Deserialize(idict["LS"] as IDictionary);
		}
		
		// Achievements
		if( idict.ContainsKey("AM"))
		{
			IDictionary dict = idict["AM"] as IDictionary;
			AchievementManager.Instance.DeSerialize(dict);
		}
		
		return true;
	}
	
	// Gets a dictionary of important data sent over to the server for save game
	public string GetSaveForServer(GameDataProperties gdp)
	{
		// Funds should not let them cheat and add funds to the server.
		// The server should change save data if they change it not increase it.
		
		Dictionary<string, System.Object> data = PrepareSaveData(gdp);
		
		// Remove local bits only
		if(data.ContainsKey("Profile"))
			data.Remove("Profile"); // Local profile information
		
		if(data.ContainsKey("DeviceID"))
			data.Remove("DeviceID"); // The users device id (Okay on a users local PC but not server, server needs unique to the user not the device)
		

		string json = MiniJSONSS.Json.Serialize(data);
		return json;
	}
	
	// Given the serial checksum and save data, generate expected checksum
	// and return it.
	public static string GetSaveSerial(string s, string key, string offset)
	{
		// Example: offset "x" and key "SS" hash the text "xSS" + s + "x"; the MD5 is returned as
		// Base64.
		byte[] md5 = SSTools.GetMD5( offset + key + s + offset );
		return SSTools.GetBase64(md5);
	}
	
	// Get a purchase, returns null if non are available grabs purchase from index 0
	public UnityEngine.Purchasing.Product GetPurchase()
	{
		// Returns the first product without removing it, so the same one comes back until
		// RemovePurchase is called with it.
		UnityEngine.Purchasing.Product product = null;
		
		lock(_purchases)
		{
			if(_purchases.Count > 0)
			{
				product = (UnityEngine.Purchasing.Product)_purchases[0];
			}
		}
		return product;
	}
	
	// Remove a purchase, that has been dispatched and does not need to be dispatched again.
	public void RemovePurchase(UnityEngine.Purchasing.Product e)
	{
		lock(_purchases)
		{
			_purchases.Remove(e);
		}
	}
	
	// Purchase added externally
	public void AddPurchase(UnityEngine.Purchasing.Product e)
	{
		lock(_purchases)
		{
			_purchases.Add(e);
		}
	}
	
	public UnityEngine.Purchasing.Product GetRefund()
	{
		// Unlike GetPurchase, this removes the product it returns, so each refund is handed out
		// once.
		UnityEngine.Purchasing.Product product = null;
		lock(_refunds)
		{
			if(_refunds.Count > 0)
			{
				product = _refunds[0];
				_refunds.Remove(product);
			}
		}
		return product;
	}
	public void AddRefund(string id)
	{
	}
	
	// Ads are shown unless a paid item has been bought
	public bool IsAds()
	{
		// Checks only _iaps, so entries added through AddFreeIap never turn ads off.
		return !(IsIap("com.jallerel.eas.30k") || IsIap("com.jallerel.eas.100k") || IsIap("com.jallerel.eas.b7") || IsIap("com.jallerel.eas.b30"));
	}
	
	// Auto, on, off
	public bool IsShadows()
	{
		// Mode 0 follows quality, so ShadowMode 0 with GameQuality eHigh gives true and with any
		// other non-default quality gives false. Mode 1 is on, 2 is off, and any other value
		// counts as off.
		if(ShadowMode == 0)
			return GameQuality == default(Quality) || GameQuality == Quality.eHigh;
		if(ShadowMode == 1)
			return true;
		if(ShadowMode == 2)
			return false;
		return false;
	}
	
	// Auto, on, off
	public bool IsMirrors()
	{
		// Uses the same rule as IsShadows, applied to MirrorMode.
		if(MirrorMode == 0)
			return GameQuality == default(Quality) || GameQuality == Quality.eHigh;
		if(MirrorMode == 1)
			return true;
		if(MirrorMode == 2)
			return false;
		return false;
	}
}
