/*
 * Runs the main menu hub: it introduces the session to the server, copies funds, vehicles, items
 * and purchases into the local player state, and routes the menu buttons to other sheets. On the
 * first fade-in an unsaved profile is registered first, and SaveProfileCallback then calls
 * Introduce. IntroduceCallback may in turn fetch a server save game. _saveState snapshots the
 * server save string, so later fade-ins can clear ServerSaved when local data changed, and
 * OnStartGame then uploads it before loading the level. Fuel is bought through the BuyFuel dialog,
 * either with funds or after a rewarded video.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TMPro;

public class WelcomeSheet : SSMenuSheet
{
	public DepotConfigurator DepConf;
	public UILabel FuelLevel;
	public UIButton FuelBtn;
	public UISprite FuelFace;
	
	public MenuSheet ProfileSheet;
	public CameraPathAnimator ProfileAnim;
	public MenuSheet OptionsSheet;
	public CameraPathAnimator OptionsAnim;
	public MenuSheet ShopSheet;
	public CameraPathAnimator ShopAnim;
	public GarageSheet Garage;
	public CameraPathAnimator GarageAnim;
	public DepotSheet Depot;
	public CameraPathAnimator DepotAnim;
	public MenuSheet ChallengeSheet;
	public CameraPathAnimator ChallengeAnim;
	public TweenColor ChallengeTween;

	public MenuSheet Loadlevel;
	public ExitGameSheet ExitGame;
	/// <summary>
	/// Static, so it lasts for the whole run. Only the first fade-in registers achievements and
	/// performs the initial save or introduce.
	/// </summary>
	public static bool gbFirstTime = true;
	public AudioClip StartEngine;
	public BuyFuelUI BuyFuel;
	public MessageUI Message;
	public RateUI Rate;
	public ControlsSheet Controls;
	public UILabel Version;
	public GameObject AchievementsBtn;
	public TMP_Text TMP_Funds;
	public TMP_Text TMP_Patients;
	public TMP_Text TMP_Vehicle;

	/// <summary>
	/// Set when any introduce reply arrives, so OnStartGame can tell "still connecting" apart from
	/// "no connection".
	/// </summary>
	bool _introDone;
	/// <summary>
	/// Snapshot of GetSaveForServer, compared on fade-in to detect changes since it was taken.
	/// </summary>
	string _saveState;

	public override void ActivateSheet ()
	{
		base.ActivateSheet ();

		UpdateFuelUI (_data.GetVehicle (_local.VehicleID));

		Version.text = Globals.VERSION;

		// The achievements button is shown only when services are enabled.
		AchievementsBtn.gameObject.SetActive (_local.Services);
	}

	public override void OnFadeInStarted ()
	{
		if(gbFirstTime) 
		{
			gbFirstTime = false;

			// Achievements are registered with the manager only when services are enabled, and
			// only once per run.
			if(_local.Services) 
			{
				AchievementManager.Instance.Add (new Achievement_LifeSaver ());
				AchievementManager.Instance.Add (new Achievement_Beginner ());
				AchievementManager.Instance.Add (new Achievement_MedicalSchool ());
				AchievementManager.Instance.Add (new Achievement_Residency ());
				AchievementManager.Instance.Add (new Achievement_RealDoctor ());
				AchievementManager.Instance.Add (new Achievement_SaveTheWorld ());
				AchievementManager.Instance.Add (new Achievement_TommiMakinen ());
				AchievementManager.Instance.Add (new Achievement_ChrisCrash ());
				AchievementManager.Instance.Add (new Achievement_YesBooster ());
				AchievementManager.Instance.Add (new Achievement_LifeSupport ());
				AchievementManager.Instance.Add (new Achievement_MaxedOut ());
				AchievementManager.Instance.Add (new Achievement_NotEnoughTime ());
				AchievementManager.Instance.Add (new Achievement_BabySteps ());
				AchievementManager.Instance.Add (new Achievement_YouGotIt ());
				AchievementManager.Instance.Add (new Achievement_SeenItAll ());
				AchievementManager.Instance.Add (new Achievement_LittleThirsty ());
				AchievementManager.Instance.Add (new Achievement_GasGuzzlers ());
				AchievementManager.Instance.Add (new Achievement_StingySpender ());
				AchievementManager.Instance.Add (new Achievement_BigSpender ());
				AchievementManager.Instance.Add (new Achievement_MyColor ());
				AchievementManager.Instance.Add (new Achievement_ChristmasTree ());
				AchievementManager.Instance.Add (new Achievement_RoyalFlush ());
				AchievementManager.Instance.Add (new Achievement_Paycheck ());
				AchievementManager.Instance.Add (new Achievement_NeedMoreMoney ());
				AchievementManager.Instance.Add (new Achievement_Polished ());
			}

			_saveState = _local.GetSaveForServer(_data);
			
			// Both branches end in Introduce, because SaveProfileCallback calls it after the
			// profile is registered.
			if(!_local.ActiveProfile.Saved)
			{
				SaveProfile (_local.ActiveProfile);
			} else 
			{
				Introduce ();
			}
		}
		else 
		{
			// When not online, the introduce request is sent again; otherwise only the depot
			// configuration is reapplied.
			if(!_local.Online)
			{
				Introduce ();
			}
			else 
			{
				DepConf.SetProperties (_data.DepotMods);
			}

			// If the save string differs from the snapshot, ServerSaved is cleared so that the
			// next OnStartGame uploads it.
			if(_local.ServerSaved) {
				string state = _local.GetSaveForServer(_data);
				if(state != _saveState) 
				{
					_local.ServerSaved = false;
					_saveState = state;
				}
			}
		}

		// Depot sounds play at half the effects volume, so 0.8 gives 0.4.
		DepConf.SetSoundVolume (_local.SoundFxVolume / 2f);
	}
	
	void OnInfoCompleted(APIResponse r)
	{
		// On success this follows the same save-or-introduce path as the first fade-in, then shows
		// each newline-separated line of the info text as its own notification.
		if(r.IsResponseSuccess())
		{
			if(!_local.ActiveProfile.Saved)
			{
				SaveProfile (_local.ActiveProfile);
			} else {
				Introduce ();
			}
			string info = r.Data as string;
			
			if(!string.IsNullOrEmpty(info))
			{
				string[] lines = info.Split('\n');
				
				foreach(string line in lines)
				{
					_manager.Notification.Add(line, true);
				}
			}
		} else if(r.Error == "HTTP Error")
		{
			MessageManager.Instance.AddMessage("Connection to server failed!\nCheck your Internet connection, or try again later,\n\nJalleRel Team", "Info");
		} else {
			_manager.Notification.Add(r.Error, true);
		}
	}

	public void OnProfileChange()
	{
		// The camera path plays only if the manager accepts the switch, and its length is passed
		// as the transition time.
		if(_manager.ActivateSheet(ProfileSheet, false, ProfileAnim.animationDuration) == true) 
		{
			ProfileAnim.PlayForward();
		}
	}

	public void OnOptions()
	{
		if(_manager.ActivateSheet(OptionsSheet, false, OptionsAnim.animationDuration) == true) 
		{
			OptionsAnim.PlayForward();
		}
	}

	public void OnShop ()
	{
		// The shop is blocked until billing reports ready.
		if (!Globals.BillerReady) 
		{
			_manager.Notification.Add ("Shop not ready, try again later!", true);
			return;
		}

		if (_manager.ActivateSheet(ShopSheet, false, ShopAnim.animationDuration)) {
			// Seek(0) rewinds the shop path so that it always plays from its start.
			ShopAnim.Seek(0f);
			ShopAnim.PlayForward();
		}
	}

	public void OnGarage ()
	{
		if(_manager.ActivateSheet (Garage, false, GarageAnim.animationDuration) == true) 
		{
			GarageAnim.PlayForward ();
			// A snapshot is taken on entering the garage, so changes made there are detected when
			// this sheet fades in again.
			_saveState = _local.GetSaveForServer(_data);
		}
	}
	
	public void OnDepot ()
	{
		if(_manager.ActivateSheet(Depot, false, DepotAnim.animationDuration) == true) 
		{
			DepotAnim.PlayForward ();
			_saveState = _local.GetSaveForServer(_data);
		}
	}

	public void OnChallenge()
	{
		if(_manager.ActivateSheet(ChallengeSheet, false, ChallengeAnim.animationDuration)) {
			ChallengeAnim.PlayForward();
		}
	}

	public void OnAchievements() 
	{
		Social.ShowAchievementsUI ();
	}

	public void OnStartGame ()
	{
		// Without a connection, the message depends on whether an introduce reply has arrived yet.
		if(!_local.Online)
		{
			if(!_introDone) 
			{
				MessageManager.Instance.AddMessage("Connecting to server.\nPlease wait...", "Info");
			} else 
			{
				MessageManager.Instance.AddMessage("You need internet connection to play!", "Info");
			}
			return;
		}

		// A negative VehicleID means no vehicle is selected, as happens after the last owned
		// vehicle is sold.
		if (_local.VehicleID < 0) 
		{
			_manager.Notification.Add ("Please select a vehicle!", true);
			return;
		}
		
		if(!_local.ServerSaved) 
		{
			// ServerSaved is set before the upload and cleared again if the request fails, so a
			// failed upload is retried on the next start. The "ss" value is derived from the save
			// text, the profile save key and the API offset.
			_local.ServerSaved = true;
			string save = _local.GetSaveForServer(_data);
			var dict = new Dictionary<string, object>();
			dict.Add ("save", save);
			dict.Add ("ss", LocalPlayer.GetSaveSerial(save, _local.ActiveProfile.SaveKey, _api.Offset));
			dict.Add ("id", _local.ActiveProfile.ID);
			
			_api.SendRequest("/putsave/", dict, (APIResponse r) => { if(!r.IsResponseSuccess()) _local.ServerSaved = false; });
		}

		// A player with zero patients is shown the controls sheet instead of starting the level.
		if(_local.Patients == 0) 
		{
			_manager.ActivateSheet(Controls, true, .0f);
		}
		else
		{
			NGUITools.PlaySound(StartEngine, 0.5f);
			
			Globals.NextLevelName = "IW_World";
			
			_manager.ActivateSheet(Loadlevel, false, .0f);
		}
	}
	
	public void OnExitGame ()
	{
		_manager.ActivateSheet(ExitGame, false, .0f);
	}
	
	/// <summary>
	/// Sends the profile IDs, device, world and platform to /introduce/, after resetting the API's
	/// ResetDux state; IntroduceCallback handles the reply.
	/// </summary>
	void Introduce()
	{
		var dict = new Dictionary<string, object>();
		dict.Add ("id", _local.ActiveProfile.ID);
		dict.Add ("uniqueid", _local.ActiveProfile.UniqueId);
		dict.Add ("device", _local.DeviceID);
		dict.Add ("description", SSTools.GetDeviceDescription());
		dict.Add ("worldid", Globals.WorldId);
		dict.Add ("platform", 0);

		_api.ResetDux ();
	
		_api.SendRequest("/introduce/", dict, IntroduceCallback);
	}

	void IntroduceCallback(APIResponse r)
	{
		// Marked done on every reply, successful or not.
		_introDone = true;

		if(r.IsResponseSuccess())
		{
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			_local.Patients = SSTools.GetDictInt("jobs", r.Dict);
			_local.FuelPrice = SSTools.GetDictFloat("fuelprice", r.Dict);
			_local.AdValue = SSTools.GetDictInt("advalue", r.Dict);
			_local.Token = SSTools.GetDictString("token", r.Dict);
			_local.ActiveProfile.StatSerial = SSTools.GetDictInt("statserial", r.Dict);
			_local.ActiveProfile.Secure = SSTools.GetDictBool("secure", r.Dict);
			_local.TimeOfDay = SSTools.GetDictFloat("timeofday", r.Dict);
			_local.DayLength = SSTools.GetDictInt("daylength", r.Dict);
			_local.TimeStart = Time.realtimeSinceStartup;
			
			string remoteSave = SSTools.GetDictString("savekey", r.Dict);
			
			// A save key that differs from the local one triggers a fetch of the server save game.
			if(remoteSave != _local.ActiveProfile.SaveKey) 
			{
				CheckServerSaveGame();
			}
			
			bool itemsChanged = false;
			
			if(r.Dict.Contains("items"))
			{
				// The local item list is replaced as a whole, and itemsChanged records whether the
				// active items changed as a result.
				_local.ClearItems();
				
				IList items = r.Dict["items"] as IList;
				
				foreach(var o in items) 
				{
					// Numbers in the reply are unboxed as long before being narrowed to int.
					int id = (int)((long)o);
					
					_local.AddItem(id);
					
				}
				
				itemsChanged = _data.UpdateActiveItems();
			}
			
			if(r.Dict.Contains("vehicles"))
			{		
				bool ownsVehicle = false;
				
				IList vehicles = r.Dict["vehicles"] as IList;
				
				VehicleProperties first = null;
				
				foreach(var o in vehicles) 
				{
					IList veh = o as IList;
					
					int id = (int)((long)veh[0]);
					
					int patients = (int)((long)veh[1]);
					
					int mileage = (int)((long)veh[2]);
					
					float fuelconsumed = 0f;
					
					// The optional fourth element is fuel consumed, either integral or double; any
					// other type leaves it at 0.
					if(veh.Count > 3) 
					{
						if(veh[3].GetType() == typeof(long) || veh[3].GetType() == typeof(int)) 
						{
							fuelconsumed = (int)((long)veh[3]);
						} else if(veh[3].GetType() == typeof(double)) 
						{
							fuelconsumed = (float)Convert.ToDouble(veh[3]);
						}
					}
					
					VehicleProperties vp = _data.GetVehicle(id);
					
					// Records whether the currently selected vehicle is among the owned vehicles
					// in the reply.
					if(id == _local.VehicleID)
					{
						ownsVehicle = true;
					}
					
					vp.Owned = true;
					vp.Patients = patients;
					vp.Mileage = mileage;

					// Mileage and fuel of every listed vehicle are added to the running totals on
					// each successful introduce.
					_local.TotalMileage += mileage;
					_local.TotalFuelConsumed += fuelconsumed;

					if(first == null) 
					{
						first = vp;
					}
				}
				
				// If the selection isn't owned, the first owned vehicle in reply order is selected
				// and spawned. Otherwise, changed items only reset the garage properties.
				if(!ownsVehicle && first != null) 
				{
					_local.VehicleID = first.ID;
					
					Garage.SpawnVehicle(_local.VehicleID);

					_local.Save(_data);
				} else if(itemsChanged){
					Garage.ResetProperties();
					
					_local.Save(_data);
				}
				
			}

			// Both IAP lists are cleared before refilling, so a missing key leaves them empty.
			_local.ClearIap ();

			if(r.Dict.Contains("iap")) 
			{
				IList iap = r.Dict ["iap"] as IList;

				foreach(string iapItem in iap) {
					_local.AddIap(iapItem);
				}
			}

			_local.ClearFreeIap ();
			
			if(r.Dict.Contains("freeiap")) 
			{
				IList iap = r.Dict ["freeiap"] as IList;
				
				foreach(string iapItem in iap) {
					_local.AddFreeIap(iapItem);
				}
			}

			if(r.Dict.Contains("info"))
			{
				string info = SSTools.GetDictString("info", r.Dict);
				
				if(!string.IsNullOrEmpty(info))
				{
					string[] lines = info.Split('\n');
					
					foreach(string line in lines)
					{
						_manager.Notification.Add(line, true);
					}
				}
				
			}

			if(r.Dict.Contains ("challenge")) 
			{
				ChallengeTween.enabled = true;
			}

			DepConf.SetProperties(_data.DepotMods);

			UpdateFunds();
			UpdateFuelUI (_data.GetVehicle (_local.VehicleID));

			// The rating prompt appears once the player has at least 5 patients and hasn't rated.
			// Declining also marks the game as rated, so the prompt won't return.
			if(!_local.Rated && _local.Patients >= 5) 
			{
				Rate.Show(_local.AdValue, 
				          () => OnRateOk(), 
				          delegate() {
					_local.Rated = true;
					_local.Save(_data);
				});
			}

			AchievementManager.Instance.Report ("total_patients", _local.Patients);

			// Distance is reported divided by 1000, so a total of 12000 reports 12.
			AchievementManager.Instance.Report ("distance", _local.TotalMileage / 1000);

			// Fuel is reported in rounded tenths, so 3.46 becomes 35.
			AchievementManager.Instance.Report ("fuel", Mathf.RoundToInt (_local.TotalFuelConsumed * 10f));

			AchievementManager.Instance.Report ("funds_earned", _api.FundsEarned);

			AchievementManager.Instance.Report ("funds_spent", _api.FundsSpent);
		}
		else if(r.Error == "errNoAccess") 
		{
			_manager.Notification.Add("Profile authentication failed, damaged local save!", true);

			// The profile identity is wiped and the profile registered again. With ID -1 and a
			// null uniqueid, SaveProfile sends neither, so the profile is registered as new.
			_local.ActiveProfile.ID = -1;
			_local.ActiveProfile.UniqueId = null;
			_local.ActiveProfile.Name = null;
			SaveProfile(_local.ActiveProfile);
		}
		else if(r.Error == "errNoProfile") 
		{
			_manager.Notification.Add("Profile does not exist!", true);

			_local.ActiveProfile.ID = -1;
			_local.ActiveProfile.UniqueId = null;
			_local.ActiveProfile.Name = null;
			SaveProfile(_local.ActiveProfile);
		}
		else if(r.Error == "HTTP Error")
			{
			MessageManager.Instance.AddMessage("Connection to server failed!\nCheck your Internet connection, or try again later,\n\nJalleRel Team", "Info");
		}
		else 
		{
			_manager.Notification.Add("Unable to authenticate profile!", true);
		}
	}
	
	void SaveProfile(Profile pro)
	{
		var dict = new Dictionary<string, object>();
		// Identity fields are included only when present: uniqueid when non-empty, name and id
		// only when ID is zero or more.
		if(!string.IsNullOrEmpty(pro.UniqueId))
		{
			dict.Add ("uniqueid", pro.UniqueId);
		}
		
		dict.Add ("description", SSTools.GetDeviceDescription());
		dict.Add ("device", _local.DeviceID);
		
		if(pro.ID >= 0) 
		{
			dict.Add ("name", pro.Name);
			dict.Add ("id", pro.ID);
		}
		
		_api.SendRequest("/save/", dict, SaveProfileCallback);
	}
	
	void SaveProfileCallback(APIResponse r)
	{
		if(r.IsResponseSuccess())
		{
			// Except for unexpected errors, every branch adopts the ID, name and uniqueid returned
			// by the server and marks the profile saved. Introduce runs afterwards in every case.
			_local.ActiveProfile.Saved = true;
			
			_local.ActiveProfile.ID = SSTools.GetDictInt("id", r.Dict);
			_local.ActiveProfile.Name = r.Dict["name"] as string;
			_local.ActiveProfile.UniqueId = r.Dict["uniqueid"] as string;
			_local.ActiveProfile.SaveKey = SSTools.GetDictString("savekey", r.Dict);
			
			_local.Save(_data);
			
			_manager.Notification.Add("Saved", false);
		} else if(r.Error == "errNameNotAvailable")
		{
			_manager.Notification.Add("Sorry '" + _local.ActiveProfile.Name + "' is taken!", false);
			
			_local.ActiveProfile.ID = SSTools.GetDictInt("id", r.Dict);
			_local.ActiveProfile.Name = r.Dict["name"] as string;
			_local.ActiveProfile.UniqueId = r.Dict["uniqueid"] as string;
			_local.ActiveProfile.Saved = true;
			
			_local.Save(_data);
		} else if(r.Error == "errNoAccess")
		{
			_manager.Notification.Add("Profile not available!", true);
			
			_local.ActiveProfile.ID = SSTools.GetDictInt("id", r.Dict);
			_local.ActiveProfile.Name = r.Dict["name"] as string;
			_local.ActiveProfile.UniqueId = r.Dict["uniqueid"] as string;
			_local.ActiveProfile.Saved = true;
			
			_local.Save(_data);
		} else if(r.Error == "errNoPassword")
		{
			_manager.Notification.Add("Enter password for profile!", true);
			
			_local.ActiveProfile.ID = SSTools.GetDictInt("id", r.Dict);
			_local.ActiveProfile.Name = r.Dict["name"] as string;
			_local.ActiveProfile.UniqueId = r.Dict["uniqueid"] as string;
			_local.ActiveProfile.Saved = true;
			
			_local.Save(_data);
		}	else 
		{
			_manager.Notification.Add(r.Error, true);
		}
		
		Introduce();
	}

	void CheckServerSaveGame()
	{
		var dict = new Dictionary<string, object>();
		dict.Add ("id", _local.ActiveProfile.ID);
		dict.Add ("device", _local.DeviceID);
		dict.Add ("savekey", _local.ActiveProfile.SaveKey);
		
		_api.SendRequest("/getsave/", dict, GetSaveCallback);
	}
	
	void GetSaveCallback(APIResponse r)
	{
		if(r.IsResponseSuccess())
		{
			// On success the returned save key is always stored, but the save is loaded only when
			// non-empty. The garage respawns the selected vehicle only if loading succeeded.
			_local.ActiveProfile.SaveKey = SSTools.GetDictString("savekey", r.Dict);
			
			int flags = SSTools.GetDictInt("flags", r.Dict);
			
			if(r.Dict.Contains("save") && !string.IsNullOrEmpty(r.Dict["save"] as string)) {
				if(_local.LoadServerSave(r.Dict, _data, _api.Offset)) 
				{
					_local.Save(_data);
					
					_manager.Notification.Add("Server save game loaded!", false);
					
					Garage.SpawnVehicle(_local.VehicleID);
				}
				else 
				{
					_manager.Notification.Add("Unable to load server save game!", false);
				}
			}
		}
		else if(r.Error == "errNoAccess")
		{
			_manager.Notification.Add("Unable to access server save game", true);
		}
	}

	void UpdateFuelUI(VehicleProperties vp)
	{
		if (vp == null) {
			return;
		}

		// Fuel as a percentage of the tank, capped at 100. For example, 12 of 40 gives 30, which
		// shows yellow below.
		int level = Mathf.RoundToInt (vp.Fuel * 100f / vp.GetTankCapacity ());

		if (level > 100) {
			level = 100;
		}

		FuelLevel.text = level.ToString () + "%";

		// Colour bands are 50 and above dark green, 30–49 yellow, 15–29 orange, and below 15 red.
		if (level >= 50) 
		{
			FuelLevel.color = SSTools.darkgreen;
			FuelFace.color = SSTools.darkgreen;
		} else if (level >= 30) 
		{
			FuelLevel.color = Color.yellow;
			FuelFace.color = Color.yellow;
		} else if (level >= 15) 
		{
			FuelLevel.color  = SSTools.orange;
			FuelFace.color = SSTools.orange;
		} else 
		{
			FuelLevel.color = Color.red;
			FuelFace.color = Color.red;
		}

		// The gauge fill is the raw fraction of the tank, not the capped percentage.
		FuelFace.fillAmount = (vp.Fuel / vp.GetTankCapacity());
	}

	public void OnBuyFuel()
	{
		VehicleProperties vp = _data.GetVehicle (_local.VehicleID);

		// The dialog receives capacity, current fuel, price and ad value. Its callbacks either pay
		// with funds, show an ad first, or do nothing on cancel.
		BuyFuel.Show (vp.GetTankCapacity (), vp.Fuel, _local.FuelPrice, _local.AdValue, 
		              _local.Ads.IsRewardedVideoReady(),
		              (object args) => OnBuyFuelCallback(args),
		              (object args) => OnAdFuelCallback(args),
		              () => OnCancelFuelCallback());
	}

	void DoBuyFuel(bool funds, int amount)
	{
		// funds is true when paying with money and false when the fuel is earned by an ad; amount
		// is the value the dialog passed.
		var dict = new Dictionary<string, object> ();
		dict.Add ("id", _local.ActiveProfile.ID);
		dict.Add ("vehicleid", _local.VehicleID);
		dict.Add ("funds", funds);
		dict.Add ("amount", amount);

		_api.SendRequest ("/buyfuel/", dict, OnBuyFuelComplete);
	}

	void OnBuyFuelCallback(object args)
	{
		DoBuyFuel (true, (int)args);
	}

	void OnAdFuelCallback(object args)
	{
		// The fuel request is sent only from the rewarded video's completion callback.
		_local.Ads.ShowRewardedVideo (() => DoBuyFuel (false, (int)args));
	}

	void OnCancelFuelCallback()
	{

	}

	void OnBuyFuelComplete(APIResponse r)
	{
		if (r.IsResponseSuccess ()) {
			_local.Funds = SSTools.GetDictInt ("funds", r.Dict);
			int amount = SSTools.GetDictInt ("amount", r.Dict);

			VehicleProperties vp = _data.GetVehicle (_local.VehicleID);

			// The server amount is divided by 1000 before being added, so 5000 adds 5 to Fuel.
			vp.Fuel += amount / 1000f;

			_manager.Notification.Add("Fuel added!", true);

			UpdateFuelUI(vp);
			UpdateFunds();
			
			_local.Save(_data);
		}
		else if (r.Error == "errNoProfile" || r.Error == "errNoProfileLoaded") {
			_manager.Notification.Add("Profile error, please restart the game!", true);
		}
		else if (r.Error == "errNoFunds") {
			_manager.Notification.Add("Not enough money!", true);
		} else 
		{
			_manager.Notification.Add(r.Error, true);
		}
	}

	void OnRateOk()
	{
		var dict = new Dictionary<string, object> ();
		
		dict.Add ("id", _local.ActiveProfile.ID);
		dict.Add ("token", _local.Token);
		
		// On success the store page opens and funds are updated. errRated means the game was
		// already rated, so only the local flag is set.
		_api.SendRequest ("/rate/", dict, (APIResponse r) => {
			if(r.IsResponseSuccess()) {
				StaticInterop.CallShowDetailStorePage();
				_local.Funds = SSTools.GetDictInt ("funds", r.Dict);
				UpdateFunds();
				_local.Rated = true;
				
				_local.Save(_data);
			} else if(r.Error == "errRated") {
				_local.Rated = true;
				_local.Save(_data);
			} else 
			{
				_manager.Notification.Add(r.Error, true);
			}
		});
	}

	public void OnFacebook()
	{
		StaticInterop.CallOpenFacebookProfile ();
	}

	public override void UpdateFunds ()
	{
		base.UpdateFunds ();

		TMP_Funds.text = "$" + _local.Funds.ToString ();
		TMP_Patients.text = _local.Patients.ToString ();
		// The selected vehicle's name is shown in upper case; this assumes GetVehicle finds the
		// current VehicleID.
		TMP_Vehicle.text = _data.GetVehicle (_local.VehicleID).Name.ToUpper ();
	}
}
