using UnityEngine;
using System.Collections.Generic;
using System;

public class WheelsSheet : SSMenuSheet
{
    public GameObject		MenuItemPrefab;
    public UIGrid			Grid;
    public UICenterOnChild	CoC;
    public UIButton			BuySellBtn;
    public Color			CenteredColor;
    public Color			DefaultColor;
    public UILabel			ItemPrice;
    public GarageSheet		Garage;

    bool					_init = false;
    Transform				_initialCenterOn;
    WheelProperties			_current = null;
    VehicleProperties		_vehicle = null;

    public VehicleInputManager VIM {
        set {
            if (_vim != value)
                _current = null;
            _vim = value;
        }
    }

    VehicleInputManager		_vim = null;

    protected override void Awake ()
    {
        base.Awake ();
        CoC.onFinished += OnCenterFinished;
    }

    protected override void Update ()
    {
        base.Update ();
        if (_init)
        {
            _init = false;

            // Grid is called in the wrong time for NGUI calculations so we need to
            // call it here when all widgets are managed
            UIPanel p = NGUITools.FindInParents<UIPanel>(Grid.gameObject);
            p.UpdateAnchors();
            Grid.Reposition();
            CoC.CenterOn(_initialCenterOn);
        }
    }

    public override void OnFadeInStarted ()
    {
        base.OnFadeInStarted ();

        // NGUI methods are a bit messy so we'll destroy everything from the grid.
        List<Transform>		l = Grid.GetChildList();
        foreach (Transform t in l)
            DestroyImmediate(t.gameObject);

        if (_current == null)
            _current = _vehicle.GetWheel();

        List<WheelProperties> wl = new List<WheelProperties>(_vehicle.Wheels);
        wl.Sort((x, y) => { if (x.UnlockValue == y.UnlockValue) { if (x.Price == y.Price) return x.Name.CompareTo(y.Name); else return (x.Price - y.Price); } else return (x.UnlockValue - y.UnlockValue); });
        foreach (WheelProperties w in wl)
        {
            GameObject		t = NGUITools.AddChild(Grid.gameObject, MenuItemPrefab);
            UILabel			label = t.GetComponentInChildren<UILabel>();
            label.text = w.Name;
            t.GetComponent<Tag>().ObjectValue = w;
            // Check if we're the one that should be the centered one
            if (_current.ID == w.ID)
                _initialCenterOn = t.transform;
        }
        BuySellBtn.isEnabled = (wl.Count > 0);

        // Call Reposition at the very beginning of Update()
        _init = true;
    }

    public override void ActivateSheet ()
    {
        base.ActivateSheet ();
        _vehicle = _data.GetVehicle(_local.VehicleID);
    }

    public override void DeactivateSheet ()
    {
        base.DeactivateSheet ();
        // Save the player information here so what ever is there stays. If
        // we switch a wheel the vehicle selector will take care of it.
        if (_data)
            _local.Save(_data);
    }

    void OnCenterFinished ()
    {
        // Note: CoC won't always be what it says, OnCenterFinished is called
        // only when the current centered object has changed, even thought it
        // says object the centeredObject is actually the center board...

        GameObject			gameObject = CoC.centeredObject;
        if (gameObject == null)
            return;
        Tag					tag = gameObject.GetComponent<Tag>();
        if (tag == null)
            return ;

        // Grid is not the parent of colliders so we can't use Get/SetChild on UIGrid
        for (int i = 0; i < Grid.transform.childCount; i++)
        {
            Transform		t = Grid.transform.GetChild(i);
            t.GetComponentInChildren<UILabel>().color = DefaultColor;
        }

        // Now highlight the centered item
        UILabel				label = gameObject.GetComponentInChildren<UILabel>();
        label.color = CenteredColor;

        WheelProperties		p = (tag.ObjectValue as WheelProperties);
        UpdateBuySellInfo(p);
        _current = p;
    }

    void UpdateBuySellInfo (WheelProperties p)
    {
        bool			nf = (p.Price > _local.Funds || p.Price < 0);
        UILabel			label = BuySellBtn.GetComponentInChildren<UILabel>();
        if (p.Owned)
        {
            _vehicle.ActiveWheel = p.ID;
            label.text = "Owned";
            label.color = DefaultColor;
            ItemPrice.text = string.Empty;
        }
        else
        {
            label.text = "Buy";
            label.color = Color.green;
            if (p.Price > 0)
                ItemPrice.text = "$" + p.Price.ToString ();
            else
                ItemPrice.text = string.Empty;

            WidgetHelper	h = Locked.GetComponent<WidgetHelper> ();
            if (p.Price > _local.Funds)
                (h.Widgets [0] as UILabel).text = "$" + (p.Price - _local.Funds).ToString () + " needed";
            else if (p.Price < 0)
            {
                if (!String.IsNullOrEmpty (p.IAPId))
                {
                    UnityEngine.Purchasing.Product product = IAPManager.Instance.GetProduct (p.IAPId);
                    (h.Widgets [0] as UILabel).text = product.metadata.localizedDescription;
                }
                else
                    (h.Widgets [0] as UILabel).text = string.Empty;
            } else
                (h.Widgets [0] as UILabel).text = string.Empty;
        }

        BuyIAP.SetActive (!String.IsNullOrEmpty (p.IAPId) && !p.Owned);
        Locked.SetActive (nf && !p.Owned);
        BuySellBtn.isEnabled = (!p.Owned && !nf);
        BuySellBtn.UpdateColor (true);

        _vim.SetWheels (p);
    }

    public void OnBuySellButton ()
    {
        BuySellBtn.isEnabled = false;

        Dictionary<string, object>		form = new Dictionary<string, object>();
        form.Add("itemid", _current.ID);
        form.Add("id", _local.ActiveProfile.ID);
        _api.SendRequest("/buyitem/", form, BuyItemCallback, null);
    }

    void BuyItemCallback (APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.Funds = SSTools.GetDictInt("funds", r.Dict);
            // itemid is the unique ID of the wheel you just bought
            int					itemId = SSTools.GetDictInt("itemid", r.Dict);
            WheelProperties		p = _vehicle.GetWheel(itemId);
            p.Owned = true;

            // This is asynchronous so by the time we get the callback the player
            // may already have clicked on another wheel...
            if (_current == p)
            {
                _vehicle.ActiveWheel = _current.ID;
                _local.Save(_data);
                UpdateBuySellInfo(p);
            }
            _manager.Notification.Add("You bought '" + p.Name + "'", true);
            UpdateFunds();
        }
        else if (r.Error == "errNoFunds")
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

    void SellItemCallback (APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.Funds = SSTools.GetDictInt("funds", r.Dict);
            int					itemId = SSTools.GetDictInt("itemid", r.Dict);
            WheelProperties		p = _vehicle.GetWheel(itemId);
            p.Owned = false;

            // This is asynchronous so by the time we get the callback the player
            // may already have clicked on another wheel...
            if (_current == p)
                _vehicle.ActiveWheel = 0;
            _local.Save(_data);
            _manager.Notification.Add("You sell your '" + p.Name + "'", true);
            UpdateBuySellInfo(_current);
            UpdateFunds();
        }
        else if (r.Error == "errNoItem")
            _manager.Notification.Add("You don't own this vehicle!", false);
        else
            _manager.Notification.Add("Transaction failed, please try again later!", false);
    }

    public void OnBuyIAP ()
    {
        DoBuyIAP (_current.IAPId);
    }

    public override void OnBuyIAPCompleted (APIResponse r)
    {
        base.OnBuyIAPCompleted (r);
        if (r.IsResponseSuccess ())
            UpdateBuySellInfo (_current);
    }

    protected override string GetActiveIAPItem ()
    {
        if (_current != null && !String.IsNullOrEmpty (_current.IAPId))
            return _current.IAPId;
        else
            return base.GetActiveIAPItem ();
    }
}
