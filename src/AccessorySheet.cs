/*
 * Shows the accessories of one type as a centred scrolling list, previews the centred one on the
 * vehicle and buys it through the server API. OnFadeInStarted rebuilds the grid rows from the list
 * handed in, sorted by unlock value, price and name. It sets _init so the next Update lays out the
 * grid and centres the chosen row. Whenever centring finishes, OnCenterFinished highlights that
 * row, swaps the previewed accessory and refreshes price and button state through
 * UpdateBuySellInfo. A purchase posts to /buyitem/, and BuyItemCallback applies the returned funds
 * and ownership. On deactivation each listed accessory is shown only if it is the one fitted for
 * this type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class AccessorySheet : SSMenuSheet 
{
	public GameObject MenuItemPrefab;
	public UIGrid Grid;
    public UICenterOnChild CoC;
    public UILabel ItemPrice;
    public UIButton BuySellBtn;
    public Color CenteredColor;
    public Color DefaultColor;
	public GarageSheet Garage;

    /// <summary>
    /// Set when rows are rebuilt so layout and centring run from Update rather than inside the
    /// fade-in callback; cleared again when consumed.
    /// </summary>
    private bool _init = false;
	private Transform _initialCenterOn;
    /// <summary>
    /// Accessory currently centred and previewed. It survives reopening the sheet unless its type
    /// differs from the sheet's type.
    /// </summary>
    private AccessoryProperties _current;
	private VehicleProperties _vehicle;
	private VehicleInputManager _vim;
	private AccessoryType _type;
	private List<AccessoryProperties> _accessories;

	public VehicleInputManager VIM
	{
		set
		{
			_vim = value;
		}
	}

	public AccessoryType AccessoryType
	{
		get
		{
			return _type;
		}
		set
		{
			_type = value;
		}
	}

	public List<AccessoryProperties> Accessories
	{
		get
		{
			return _accessories;
		}
		set
		{
			_accessories = value;
		}
	}

	protected override void Awake()
    {
        base.Awake();
        CoC.onFinished += OnCenterFinished;
    }

    protected override void Update()
    {
        base.Update();

        if(_init == true)
        {
            _init = false;
            // Anchors are refreshed before Reposition so the grid lays out against the panel's
            // current bounds. Then the list scrolls to the row chosen in OnFadeInStarted.
            UIPanel panel = NGUITools.FindInParents<UIPanel>(Grid.gameObject);
            panel.UpdateAnchors();
            Grid.Reposition();
            CoC.CenterOn(_initialCenterOn);
        }
    }

	public override void OnFadeInStarted()
	{
		base.OnFadeInStarted();

		List<Transform> children = Grid.GetChildList();
		foreach(Transform child in children)
		{
			// Old rows are destroyed immediately so that only the rows built below remain under
			// the grid.
			UnityEngine.Object.DestroyImmediate(child.gameObject);
        }

        if((_current != null) && (_current.Type != _type))
        {
            _current = null;
        }

		int vehAccID = _vehicle.GetAccessory(_type);
        // Centre on the accessory previewed last time if it is still of this type, otherwise on
        // the one fitted to the vehicle.
        int accID = (_current != null) ? _current.ID : vehAccID;
		// Ascending by UnlockValue, then Price, then Name. For example, two items with unlock 0
		// and prices 500 and 200 place the 200 one first.
		_accessories.Sort(delegate(AccessoryProperties x, AccessoryProperties y) 
		{
			if(x.UnlockValue == y.UnlockValue)
            {
				if(x.Price == y.Price)
                {
					return x.Name.CompareTo(y.Name);
                }
				else
                {
					return x.Price - y.Price;
                }
            }
			else
            {
				return x.UnlockValue - y.UnlockValue;
            }
		});
		foreach(AccessoryProperties prop in _accessories)
		{
			GameObject obj = NGUITools.AddChild(Grid.gameObject, MenuItemPrefab);
            UILabel lbl = obj.GetComponentInChildren<UILabel>();
			if(string.IsNullOrEmpty(prop.Name) == true)
			{
				prop.Name = prop.gameObject.name;
			}
			lbl.text = prop.Name;
			// this is also the result value, should anything get selected
			obj.GetComponent<Tag>().ObjectValue = prop;
            // When no row's ID matches, _initialCenterOn is not reassigned and keeps what it held
            // before.
            if(accID == prop.ID)
            {
				_initialCenterOn = obj.transform;
            }

            // While a different item is being previewed, the fitted accessory is hidden so only
            // the previewed one shows.
            if((accID != vehAccID) && (prop.ID == vehAccID))
            {
                prop.Show(false);
            }
		}

        _init = true;
	}

	public override void ActivateSheet()
	{
		base.ActivateSheet();

		// The vehicle for the locally selected ID is fetched on every activation; OnFadeInStarted
		// and the buy callbacks read it.
		_vehicle = _data.GetVehicle(_local.VehicleID);
	}

	public override void DeactivateSheet()
	{
		base.DeactivateSheet();

		if(_data)
		{
			_local.Save(_data);
		}

		if(_vehicle)
		{
            // Undoes any preview: each listed accessory is shown only if its ID is the one set on
            // the vehicle for this type.
            int accID = _vehicle.GetAccessory(_type);
            foreach(AccessoryProperties p in _accessories)
            {
                p.Show(p.ID == accID);
            }
		}
	}

    private void OnCenterFinished()
    {
        GameObject center = CoC.centeredObject;
        if(center == null)
        {
            return;
        }
        Tag tag = center.GetComponent<Tag>();
        if(tag == null)
        {
            return;
        }
        // Every row label goes back to the default colour before the centred one is tinted.
        for(int i=0; i<Grid.transform.childCount; i++)
        {
            Transform child = Grid.transform.GetChild(i);
	        UILabel olbl = child.GetComponentInChildren<UILabel>();
            olbl.color = DefaultColor;
        }
        UILabel lbl = center.GetComponentInChildren<UILabel>();
        lbl.color = CenteredColor;

        // the properties object we will activate or deactivate
        AccessoryProperties p = tag.ObjectValue as AccessoryProperties;
        UpdateBuySellInfo(p);
        // The previous preview is hidden before the new one is shown.
        if(_current)
        {
            _current.Show(false);
        }
        _current = p;
        _current.Show(true);
    }

    private void UpdateBuySellInfo(AccessoryProperties p)
    {
        // error is true when funds are too low or the price is negative; a negative price is the
        // case that shows the store product description below.
        bool error = (p.Price > _local.Funds) || (p.Price < 0);
        UILabel bsLbl = BuySellBtn.GetComponentInChildren<UILabel>();
        if(p.Owned == true)
        {
            bsLbl.text = "Owned";
			bsLbl.color = DefaultColor;
			ItemPrice.text = string.Empty;

			// Centring an owned accessory fits it to the vehicle at once; DeactivateSheet saves it
			// later.
			_vehicle.SetAccessory(_type, p.ID);
        }
        else
        {
            bsLbl.text = "Buy";
			bsLbl.color = Color.green;
			if(p.Price > 0)
            {
				ItemPrice.text = "$" + p.Price.ToString();
            }
			else
            {
				ItemPrice.text = string.Empty;
            }
			WidgetHelper helper = Locked.GetComponent<WidgetHelper>();
			// Example: price 1500 with funds 1000 shows "$500 needed".
			if(p.Price > _local.Funds)
            {
				(helper.Widgets[0] as UILabel).text = "$" + (p.Price - _local.Funds).ToString() + " needed";
            }
			else if(p.Price < 0)
            {
				if(string.IsNullOrEmpty(p.IAPId) == false)
                {
					Product product = IAPManager.Instance.GetProduct(p.IAPId);
					(helper.Widgets[0] as UILabel).text = product.metadata.localizedDescription;
                }
                else
                {
                    (helper.Widgets[0] as UILabel).text = string.Empty;
                }
            }
            else
            {
                (helper.Widgets[0] as UILabel).text = string.Empty;
			}
		}
		// The store button shows for unowned items with an IAP ID, and the locked panel for
		// unowned items in error. Buying with funds is allowed only when the item is neither owned
		// nor in error.
		BuyIAP.SetActive(string.IsNullOrEmpty(p.IAPId) == false && p.Owned == false);
        Locked.SetActive(error && p.Owned == false);
        BuySellBtn.isEnabled = p.Owned == false && error == false;
		BuySellBtn.UpdateColor(true);
    }

    public void OnBuySellButton()
    {
        // Disabled so the request can't be sent twice; on failure BuyItemCallback restores it
        // through UpdateBuySellInfo.
        BuySellBtn.isEnabled = false;
        Dictionary<string, object> body = new Dictionary<string, object>();
        body.Add("itemid", _current.ID);
        body.Add("id", _local.ActiveProfile.ID);
        _api.SendRequest("/buyitem/", body, BuyItemCallback, null);
    }

    private void BuyItemCallback(APIResponse r)
    {
        if(r.IsResponseSuccess() == true)
        {
            // The server's funds value replaces the local balance.
            _local.Funds = SSTools.GetDictInt("funds", r.Dict);
			int itemID = SSTools.GetDictInt("itemid", r.Dict);
            AccessoryProperties p = FindAccessory(itemID);
            if(p)
            {
                p.Owned = true;
            }
            // Fitting and saving happen only if the bought item is still centred. Otherwise it
            // becomes owned but stays unfitted.
            if(_current == p)
            {
                _vehicle.SetAccessory(_type, _current.ID);
                _local.Save(_data);
                UpdateBuySellInfo(p);
            }
            _manager.Notification.Add("You bought '" + p.Name + "'", true);
			UpdateFunds();
        }
        else
        {
            if(r.Error == "errNoFunds")
            {
                _manager.Notification.Add("Not enough funds!", false);
            }
            else
            {
                _manager.Notification.Add("Transaction failed, please try again later!", false);
            }
            UpdateBuySellInfo(_current);
        }
    }

    private void SellItemCallback(APIResponse r)
    {
        if(r.IsResponseSuccess() == true)
        {
            _local.Funds = SSTools.GetDictInt("funds", r.Dict);
			int itemID = SSTools.GetDictInt("itemid", r.Dict);
            // Clears ownership and unfits the accessory (ID 0) if it is centred, saves, and writes
            // the funds label directly.
            AccessoryProperties p = FindAccessory(itemID);
            p.Owned = false;
            if(_current == p)
            {
				_vehicle.SetAccessory(_type, 0);
            }
            _local.Save(_data);
			_manager.Notification.Add("You sell your '" + p.Name + "'", true);
            Funds.text = "$" + _local.Funds.ToString();
        }
        else
        {
            if(r.Error == "errNoItem")
            {
                _manager.Notification.Add("You don't own this vehicle!", false);
            }
            else
            {
                _manager.Notification.Add("Transaction failed, please try again later!", false);
            }
        }
    }

    /// <summary>
    /// Linear search of the current list; returns null when the ID is not in it.
    /// </summary>
    private AccessoryProperties FindAccessory(int id)
    {
		foreach(AccessoryProperties p in _accessories)
        {
            if(p.ID == id)
            {
                return p;
            }
        }

        return null;
    }

    #region IAP

    public void OnBuyIAP()
    {
		DoBuyIAP(_current.IAPId);
    }

	public override void OnBuyIAPCompleted(APIResponse r)
	{
		base.OnBuyIAPCompleted(r);

		// After a successful store purchase, the centred item's price and buttons are refreshed.
		if(r.IsResponseSuccess () == true)
		{
			UpdateBuySellInfo(_current);
		}
	}
	#endregion
}
