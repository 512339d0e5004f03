/*
 * Runs the life support shop for the current profile's vehicle. On opening, each button is bound
 * by position to the vehicle's life support array, the ambulance doors open, and the first item is
 * selected and shown. Purchases go to the server, and the reply marks the item owned, reapplies
 * life support to the live vehicle and refreshes the UI. It then checks whether everything this
 * vehicle offers is owned and reports achievements. Leaving the sheet saves the profile and closes
 * the doors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class LifeSupportSheet : SSMenuSheet
{
	public GameObject[]			Mods;
	public UILabel				ItemPrice;
	public UIButton				BuySellBtn;
	public Color				OwnedColor;
	public Color				DefaultColor;
	public LCDLifeSupport		LifeSupport;
	public GarageSheet			Garage;
	
	private LifeSupportProperties _current;
	private VehicleProperties	_vehicle;

	public override void ActivateSheet()
	{
		base.ActivateSheet();

		_vehicle				= _data.GetVehicle(_local.VehicleID);
		
		// Setup upgrade mods
		for(int i = 0; i < Mods.Length; ++i)
		{
			var go = Mods[i];
			Tag t				= go.GetComponent<Tag>();
			// Buttons map to the array by index, so LifeSupportArray must have at least as many
			// entries as Mods.
			LifeSupportProperties dp 	= _vehicle.LifeSupportArray[i];
				
			t.ObjectValue 		= dp;
			UpdateButtonSprite(go, dp);
		}
		var toggler = Mods[0].GetComponent<UIToggle>();
		toggler.value = true;

		// Sets _current and the info panel from the first item directly.
		UpdateLifeSupportInfo(toggler);
		
		// The garage vehicle is cast to an ambulance to open its doors, so this sheet expects the
		// spawned vehicle to be one.
		var amb 	= Garage.VIM as AmbulanceVehicle;
		amb.OpenDoors();
	}

	private void UpdateButtonSprite(GameObject go, LifeSupportProperties p)
	{
		WidgetHelper wh 		= go.GetComponent<WidgetHelper>();
		UISprite sprite			= wh.Widgets[0] as UISprite;
		
		if(p.Owned)
		{
			sprite.spriteName 	= p.SpriteName;
			sprite.color 		= OwnedColor;
		}
		else if(p.DependsOn != null)
		{
			if(p.DependsOn.Owned)
			{
				sprite.spriteName 	= p.SpriteName;
				sprite.color 		= Color.white;
			}
			else
			{
				sprite.spriteName 	= "Padlock";
				sprite.color 		= Color.white;
			}
		}
		else
		{
			sprite.spriteName 	= p.SpriteName;
			sprite.color 		= Color.white;
		}
	}

	private void UpdateUpgradeButtons()
	{
		foreach(GameObject go in Mods)
		{
			Tag t				= go.GetComponent<Tag>();
			UpdateButtonSprite(go, t.ObjectValue as LifeSupportProperties);
		}
	}

	public void OnModSelected()
	{
		var current = UIToggle.current;
		if(current.value)
		{
			UpdateLifeSupportInfo(current);
		}
	}

	private void UpdateLifeSupportInfo(UIToggle current)
	{
			Tag t 		= current.GetComponent<Tag>();
			_current 	= t.ObjectValue as LifeSupportProperties;

			UpdateBuySellInfo(_current);
	}

	public override void DeactivateSheet()
	{
		base.DeactivateSheet();
		
		// save before leaving
		if(_data)
			_local.Save(_data);

		// The doors are closed only if a vehicle is still spawned.
		if(Garage.VIM)
		{
		var amb = Garage.VIM as AmbulanceVehicle;
		amb.CloseDoors();
		}
	}

	private void UpdateBuySellInfo(LifeSupportProperties p)
	{
		bool dimmed = (p.Price > _local.Funds || p.Price < 0 || p.DependsOn != null && !p.DependsOn.Owned);
		var label 	= BuySellBtn.GetComponentInChildren<UILabel>();
		
		if(p.Owned)
		{
			label.text 	= "Owned";
			label.color = DefaultColor;
			ItemPrice.text = string.Empty;
		}
		else
		{
			label.text 	= "Buy";
			label.color = Color.green;
			if(p.Price > 0)
				ItemPrice.text 	= "$" + p.Price.ToString();
			else
				ItemPrice.text 	= string.Empty;

			// update lock, dimmer
			var lockBtn 	= Locked.GetComponent<WidgetHelper>();
			// Unlike the depot sheet, a missing prerequisite takes precedence in the lock text
			// over shortfall or IAP text.
			if(p.DependsOn != null && !p.DependsOn.Owned)
				(lockBtn.Widgets[0] as UILabel).text = "Requires '" + p.DependsOn.Name + "'";
			else if(p.Price > _local.Funds)
				(lockBtn.Widgets[0] as UILabel).text = "$" + (p.Price - _local.Funds).ToString() + " needed";
			else if(p.Price < 0)
			{
				if(!string.IsNullOrEmpty(p.IAPId))
				{
					var product = IAPManager.Instance.GetProduct(p.IAPId);
					(lockBtn.Widgets[0] as UILabel).text =  product.metadata.localizedDescription;
				}
				else
					(lockBtn.Widgets[0] as UILabel).text = string.Empty;
			}
			else
				(lockBtn.Widgets[0] as UILabel).text = string.Empty;
		}
		BuyIAP.SetActive(!string.IsNullOrEmpty(p.IAPId) && !p.Owned);
		Locked.SetActive(dimmed && !p.Owned);
		BuySellBtn.isEnabled = !p.Owned && !dimmed;
		BuySellBtn.UpdateColor(true);

		// The LCD follows every refresh, including the ones after purchase replies.
		LifeSupport.Set(p);
	}

	public void OnBuySellButton()
	{
		BuySellBtn.isEnabled = false; // block input until server replies
		
		var	fields				= new Dictionary<string, object>();
		fields.Add("itemid", 		_current.ID);
		fields.Add("id", 			_local.ActiveProfile.ID);
		_api.SendRequest("/buyitem/", fields, BuyItemCallback, null);
	}
	
	void BuyItemCallback(APIResponse r)
	{
		if(r.IsResponseSuccess())
		{
			// Update local/server profile
			_local.Funds		= SSTools.GetDictInt("funds", r.Dict);
			int id 				= SSTools.GetDictInt("itemid", r.Dict);
			// The item is found by the id in the reply, so ownership lands on the purchased item
			// even if the selection changed.
			LifeSupportProperties dp 	= _vehicle.GetLifeSupport(id);
			dp.Owned 			= true;

			if(_current == dp)
			{
				UpdateBuySellInfo(_current);
			}

			// The whole array is pushed to the live vehicle so the new item takes effect on the
			// spawned car.
			Garage.VIM.SetLifeSupport(_vehicle.LifeSupportArray);
			
			_manager.Notification.Add("You bought \'"+ dp.Name + "\'", true);
			UpdateFunds();
			UpdateUpgradeButtons();

			// Counts owned life support items; when all of them are owned, "life_support" is
			// reported.
			int achievementNum = 0;
			foreach(LifeSupportProperties p in _vehicle.LifeSupportArray)
			{
				if(p.Owned)
					achievementNum++;
			}
			if(achievementNum == _vehicle.LifeSupportArray.Length)
				AchievementManager.Instance.Report("life_support", true);
			
			// The same counter continues over the upgrades, so "max" is reported only when every
			// life support item and every upgrade of this vehicle is owned; with 3 of 3 items and
			// 4 of 5 upgrades, the count of 7 misses the total of 8.
			foreach(var p in _vehicle.Upgrades)
			{
				if(p.Owned)
					achievementNum++;
			}
			
			if(achievementNum == _vehicle.Upgrades.Length + _vehicle.LifeSupportArray.Length)
				AchievementManager.Instance.Report("max", true);
		}
		else if(r.Error == "errNoFunds")
		{
			_manager.Notification.Add("Not enough funds!", false);
			UpdateBuySellInfo(_current);
		}
		else
		{
			_manager.Notification.Add("Transaction failed, please try again later!", false);
			UpdateBuySellInfo(_current);
		}
	}

	void SellItemCallback(APIResponse r)
	{
		if(r.IsResponseSuccess())
		{
			// Update local/server profile
			_local.Funds		= SSTools.GetDictInt("funds", r.Dict);
			int id 				= SSTools.GetDictInt("itemid", r.Dict);
			LifeSupportProperties dp 	= _vehicle.GetLifeSupport(id);
			// Selling clears ownership and saves at once, unlike buying on this sheet, which saves
			// only on DeactivateSheet.
			dp.Owned 			= false;

			if(_current == dp)
			{
				UpdateBuySellInfo(_current);
			}

			Garage.VIM.SetLifeSupport(_vehicle.LifeSupportArray);
			_local.Save(_data);

			_manager.Notification.Add("You sell your \'"+ dp.Name + "\'", true);
			UpdateFunds();
		}
		else if(r.Error == "errNoItem")
		{
			_manager.Notification.Add("You don't own this vehicle!", false);
		}
		else
		{
			_manager.Notification.Add("Transaction failed, please try again later!", false);
		}
	}

	public void OnBuyIAP()
	{
		DoBuyIAP(_current.IAPId);
	}

	public override void OnBuyIAPCompleted(APIResponse r)
	{
		base.OnBuyIAPCompleted(r);
		// Refreshes the panel after an in-app purchase so the new ownership or price state shows.
		UpdateBuySellInfo(_current);
	}

	/// <summary>
	/// Returns the selected item's IAP id when it has one, and otherwise defers to the base sheet.
	/// </summary>
	protected override string GetActiveIAPItem()
	{
		if(_current != null && !string.IsNullOrEmpty(_current.IAPId))
			return _current.IAPId;
		return base.GetActiveIAPItem();
	}
}
