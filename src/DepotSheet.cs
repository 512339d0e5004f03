/*
 * Runs the depot upgrade shop: when the sheet opens, each button in DepotMods is bound through its
 * Tag to a depot mod looked up by the Tag's integer, and the button's icon is set from that mod.
 * Picking a toggle stores the mod in _current and refreshes the price, buy button and lock panel.
 * Buying sends a request for _current to the server, and the reply updates funds and ownership. If
 * the bought mod is still the selected one, the reply also pushes all depot mods to the
 * configurator, saves the profile and redraws the buttons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class DepotSheet : SSMenuSheet
{
	public DepotConfigurator		DepConf;
	public GameObject[]				DepotMods;
	public UIButton					BuySellBtn;
	public UILabel					ItemPrice;
	public Color					DefaultColor;
	public Color					OwnedColor;
	public UIButton					BurnerBtn;

	/// <summary>
	/// The selected mod, set only by OnDepotModSelected; OnBuySellButton reads it, so a mod must
	/// have been selected first.
	/// </summary>
	private DepotProperties			_current;

	public override void ActivateSheet()
	{
		base.ActivateSheet();

		// Setup depot mods
		foreach(GameObject go in DepotMods)
		{
			Tag t				= go.GetComponent<Tag>();
			// The Tag's integer is the depot mod's lookup key, and the mod found is cached in
			// ObjectValue so later refreshes skip the lookup.
			DepotProperties dp 	= _data.GetDepotMod(t.IntValue);
				
			t.ObjectValue 		= dp;
			UpdateButtonSprite(go, dp);
		}
		// The first mod always starts selected when the sheet opens.
		DepotMods[0].GetComponent<UIToggle>().value = true;

		DepConf.SetSoundVolume(_local.SoundFxVolume);
	}

	/// <summary>
	/// Picks the icon by ownership: owned items get OwnedColor, items whose prerequisite is not
	/// owned show a padlock, and all others show their own sprite in white.
	/// </summary>
	private void UpdateButtonSprite(GameObject go, DepotProperties p)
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

	/// <summary>
	/// Redraws every button from the mod cached on its Tag, so ownership changes show without a new
	/// lookup.
	/// </summary>
	private void UpdateUpgradeButtons()
	{
		foreach(GameObject go in DepotMods)
		{
			Tag t				= go.GetComponent<Tag>();
			UpdateButtonSprite(go, t.ObjectValue as DepotProperties);
		}
	}

	public void OnDepotModSelected()
	{
		var current = UIToggle.current;
		// UIToggle.current is the toggle that raised the event; only the toggle turning on updates
		// the selection.
		if(current.value)
		{
			// update mod info
			Tag t 		= current.GetComponent<Tag>();
			_current 	= t.ObjectValue as DepotProperties;

			UpdateBuySellInfo(_current);
		}
	}

	private void UpdateBuySellInfo(DepotProperties p)
	{
		// An item is dimmed when it costs more than current funds, has a negative price, or needs
		// a prerequisite that isn't owned; for example, price 500 with funds 300 is dimmed.
		bool locked = (p.DependsOn != null) && !p.DependsOn.Owned;
		bool dimmed = p.Price > _local.Funds || p.Price < 0 || locked;
		var label 	= BuySellBtn.GetComponentInChildren<UILabel>();
		
		if(p.Owned)
		{
			label.text 		= "Owned";
			label.color 	= DefaultColor;
			ItemPrice.text 	= string.Empty;
		}
		else
		{
			label.text 		= "Buy";
			label.color 	= Color.green;

			if(p.Price > 0)
				ItemPrice.text 	= "$" + p.Price.ToString();
			else
				ItemPrice.text 	= string.Empty;

			// update lock, dimmer
			var lockBtn 	= Locked.GetComponent<WidgetHelper>();
			// The lock text shows the shortfall first, so price 500 with funds 300 reads "$200
			// needed"; a negative price shows the store description of its IAP product instead, if
			// it has one.
			if(p.Price > _local.Funds)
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
		// The IAP button shows for any unowned item with an IAP id, whether or not it is dimmed.
		BuyIAP.SetActive(!string.IsNullOrEmpty(p.IAPId) && !p.Owned);
		Locked.SetActive(dimmed && !p.Owned);
		BuySellBtn.isEnabled = !p.Owned && !dimmed;
		BuySellBtn.UpdateColor(true);
	}

	public void OnBuySellButton()
	{
		// The button stays disabled until BuyItemCallback runs UpdateBuySellInfo, which enables it
		// again when that is allowed.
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
			// Ownership is set on the item id the server returns, not on _current, so the result
			// still lands on the right item if the selection changed during the request.
			int id 				= SSTools.GetDictInt("itemid", r.Dict);
			DepotProperties dp 	= _data.GetDepotMod(id);
			if(dp)
				dp.Owned 		= true;

			// The configurator, save and button redraw run only when the bought item is still the
			// one selected.
			if(_current == dp)
			{
				DepConf.SetProperties(_data.DepotMods);
				_local.Save(_data); // save in case user exits

				UpdateBuySellInfo(dp);
				UpdateUpgradeButtons();
			}
			_manager.Notification.Add("You bought \'"+ dp.Name + "\'", true);
			UpdateFunds();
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
	{}
}
