/*
 * Presents the current vehicle's upgrades as a fixed row of toggle buttons, with the button at
 * index i bound to _vehicle.Upgrades[i]. Selecting a toggle shows its price or lock reason and
 * sets the LCD preview. Purchases go to the server and then refresh every button, because buying
 * one upgrade can unlock those that depend on it. Owning all upgrades and life-support items
 * reports an achievement.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class UpgradeSheet : SSMenuSheet
{ 
	public GameObject[] UpgradeMods;
	public UILabel ItemPrice;
	public UIButton BuySellBtn;
    public Color OwnedPwrColor;
    public Color OwnedEcoColor;
    public Color OwnedEcuColor;
    public Color DefaultColor;
    public LCDUpgrade Upgrade;
    public GarageSheet Garage;

	private UpgradeProperties _current;
	private VehicleProperties _vehicle;

    public override void ActivateSheet()
	{
		base.ActivateSheet();
		
		_vehicle = _data.GetVehicle(_local.VehicleID);

		// Requires the vehicle to have at least as many upgrades as there are buttons; the index
		// is stored for colour selection.
		for(int i = 0; i < UpgradeMods.Length; i++)
		{
			GameObject go = UpgradeMods[i];
			Tag t = go.GetComponent<Tag>();
			UpgradeProperties p = _vehicle.Upgrades[i];
			t.ObjectValue = p;
            t.IntValue =  i;

			UpdateButtonSprite(go, p);
		}

		// Selects the first button and refreshes explicitly so the info matches on entry.
		UIToggle toggle = UpgradeMods[0].GetComponent<UIToggle>();
		toggle.value = true;
		UpdateUpgradeInfo(toggle);
	}

	private void UpdateButtonSprite(GameObject go, UpgradeProperties p)
	{            
        WidgetHelper w = go.GetComponent<WidgetHelper>();
        UISprite sprite = w.Widgets[0] as UISprite;
        // Owned upgrades are tinted by slot; an upgrade whose prerequisite is not owned shows a
        // padlock.
        if(p.Owned)
        {
            sprite.spriteName = p.SpriteName;
            sprite.color = GetOwnedColor(go.GetComponent<Tag>());
        }
        else if(p.DependsOn != null)
        {
            if(p.DependsOn.Owned)
            {
                sprite.spriteName = p.SpriteName;
                sprite.color = Color.white;
            }
            else
            {
                sprite.spriteName = "Padlock";
                sprite.color = Color.white;
            }
        }
        else
        {
            sprite.spriteName = p.SpriteName;
            sprite.color= Color.white;
        }
    }

    /// <summary>
    /// Slot 0 uses the ECU colour, slots 1 to 3 the power colour, and slot 4 and above the eco
    /// colour.
    /// </summary>
    Color GetOwnedColor(Tag t)
    {
        if(t.IntValue == 0) return OwnedEcuColor;
        else if(t.IntValue < 4) return OwnedPwrColor;
        return OwnedEcoColor;
    }

    void UpdateUpgradeButtons()
    {
        foreach(GameObject go in UpgradeMods)
        {
            Tag t = go.GetComponent<Tag>();
            UpdateButtonSprite(go, t.ObjectValue as UpgradeProperties);
        }
    }

	public void OnUpgradeModSelected()
	{
		UIToggle toggle = UIToggle.current;
		UpdateUpgradeInfo(toggle);
	}

	private void UpdateUpgradeInfo(UIToggle current)
	{
		// Toggles fire when switched off as well as on; only the one turned on updates the
		// selection.
		if(current.value)
		{
            Tag t = current.GetComponent<Tag>();
            _current = t.ObjectValue as UpgradeProperties;
			UpdateBuySellInfo(_current);
			Upgrade.Set(_current, _vehicle);
		}
	}

	public override void DeactivateSheet()
	{
		base.DeactivateSheet();

		if(_data)
        {
            _local.Save(_data);
        }
	}

	private void UpdateBuySellInfo(UpgradeProperties p)
	{
		// Locked if the price is unaffordable or negative, or if the required upgrade is not
		// owned.
		bool locked = (p.Price > _local.Funds) 
            || (p.Price < 0)
            || ((p.DependsOn != null) && !p.DependsOn.Owned);
		UILabel label = BuySellBtn.GetComponentInChildren<UILabel>();
		if(p.Owned)
		{
			label.text = "Owned";
            BuySellBtn.defaultColor =  DefaultColor;
			ItemPrice.text = string.Empty;
		}
		else
		{
			label.text = "Buy";
            BuySellBtn.defaultColor = Color.green;
			if(p.Price > 0)
			{
				ItemPrice.text = "$" + p.Price.ToString();
			}
			else
			{
				ItemPrice.text = string.Empty;
			}

            WidgetHelper w = Locked.GetComponent<WidgetHelper>();
			// An unowned prerequisite is reported before a funds shortfall, for example price 800
			// with funds 300 shows "$500 needed" only when no prerequisite is missing.
			if((p.DependsOn != null) && !p.DependsOn.Owned)
			{
                (w.Widgets[0] as UILabel).text = "Requires '" + p.DependsOn.Name + "'";
			}
			else if(p.Price > _local.Funds)
			{
                (w.Widgets[0] as UILabel).text = "$" + (p.Price - _local.Funds).ToString() + " needed";
			}
			else if(p.Price < 0)
			{
				if(!string.IsNullOrEmpty(p.IAPId))
				{
					Product product = IAPManager.Instance.GetProduct(p.IAPId);
                    (w.Widgets[0] as UILabel).text = product.metadata.localizedDescription;
				}
				else
				{
                    (w.Widgets[0] as UILabel).text = string.Empty;
				}
			}
			else
			{
				(w.Widgets[0] as UILabel).text = string.Empty;
			}
		}

		BuyIAP.SetActive(!string.IsNullOrEmpty(p.IAPId) && !p.Owned);
		Locked.SetActive(locked && !p.Owned);
		// Unlike paints, an owned upgrade is never buyable again.
		BuySellBtn.isEnabled = !p.Owned && !locked;
        BuySellBtn.UpdateColor(true);

		Upgrade.Set(p, _vehicle);
	}
	
	public void OnBuySellButton()
	{
		BuySellBtn.isEnabled = false;
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("itemid", _current.ID);
		dict.Add("id", _local.ActiveProfile.ID);
        _api.SendRequest("/buyitem/", dict, BuyItemCallback);
	}

	void BuyItemCallback(APIResponse r)
	{
		if(r.IsResponseSuccess())
		{
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			
			int id = SSTools.GetDictInt("itemid", r.Dict);
			
			UpgradeProperties p = _vehicle.GetUpgrade(id);
			p.Owned = true;

			// Saves and refreshes only when the bought upgrade is still selected; the button row
			// refreshes either way, since dependents may now be unlocked.
			if(_current == p)
            {
                _local.Save(_data); // Auto Save
                UpdateBuySellInfo(_current);
            }
            _manager.Notification.Add("You bought '" + p.Name + "'", true);
			UpdateFunds();
            UpdateUpgradeButtons();
            
            // Achievement
            {
                int count = 0;
                foreach(var u in _vehicle.Upgrades)
                {
                    if(u.Owned) count++;
                }
                foreach(var l in _vehicle.LifeSupportArray)
                {
                    if(l.Owned) count++;
                }
                // Every upgrade and every life-support item must be owned, for example 8 owned out
                // of 5 upgrades plus 3 life-support items.
                if(count == _vehicle.Upgrades.Length + _vehicle.LifeSupportArray.Length)
                {
                    AchievementManager.Instance.Report("max", true);
                }
            }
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
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			
			int id = SSTools.GetDictInt("itemid", r.Dict);
			
			UpgradeProperties p = _vehicle.GetUpgrade(id);
			p.Owned = false;
            if(_current == p)
            {
                UpdateBuySellInfo(_current);
            }

			_local.Save(_data); // Auto Save
            _manager.Notification.Add("You sell your '" + p.Name + "'", true);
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

    /// <summary>
    /// Refreshes the selected upgrade whether or not the purchase succeeded.
    /// </summary>
    public override void OnBuyIAPCompleted(APIResponse r)
    {
        base.OnBuyIAPCompleted(r);
        UpdateBuySellInfo(_current);
    }

    protected override string GetActiveIAPItem()
    {
        if(_current != null && !string.IsNullOrEmpty(_current.IAPId))
        {
            return _current.IAPId;
        }
        return base.GetActiveIAPItem();
    }
}
