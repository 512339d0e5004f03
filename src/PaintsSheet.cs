/*
 * Shows the current vehicle's paints in a scrolling grid, lets the player centre one to preview it
 * on the vehicle, tint a custom paint with RGB sliders, and buy paints through the server API.
 * ActivateSheet loads the vehicle and its saved custom colour. OnFadeInStarted then rebuilds the
 * grid and picks the item to centre, and the next Update centres it once anchoring has run. Each
 * finished centring calls OnCenterFinished, which records _current, refreshes the buy/lock widgets
 * and pushes the paint to the vehicle input manager. Purchase responses update funds, ownership
 * and the saved profile.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class PaintsSheet : SSMenuSheet
{ 
	public GameObject MenuItemPrefab;
	public GameObject CustomPaintUI;
	public UISlider RedSlider;
	public UISlider GreenSlider;
	public UISlider BlueSlider;
	public UIGrid Grid;
	public UICenterOnChild CoC;
	public UILabel ItemPrice;
	public UIButton BuySellBtn;
	public Color CenteredColor;
	public Color DefaultColor;
    public GarageSheet Garage;

	private bool _init = false;
	private Transform _initialCenterOn;
	private PaintProperties _current;
	private VehicleProperties _vehicle;
	private VehicleInputManager _vim;
	private Color _customPrevColor;
	private Color _customNewColor;

	/// <summary>
	/// Assigning a different manager clears _current, so the next fade-in starts from the vehicle's
	/// active paint instead of the last previewed one.
	/// </summary>
	public VehicleInputManager VIM
	{
		set
		{
			if(_vim != value)
			{
				_current = null;
			}
			
			_vim = value;
		}
	}

	/// <summary>
	/// Centring happens asynchronously, so every selection change arrives through OnCenterFinished
	/// rather than through a click handler.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		CoC.onFinished += OnCenterFinished;
	}

	protected override void Update ()
	{
		base.Update ();

		// Initialize CoC after UIPanel anchoring is done.
		if(_init)
		{
			_init = false;
			
			UIPanel panel = NGUITools.FindInParents<UIPanel>(Grid.gameObject);
			panel.UpdateAnchors();
			Grid.Reposition();
			CoC.CenterOn(_initialCenterOn);
		}
	}
	
	/// <summary>
	/// Relies on ActivateSheet having set _vehicle, because _vehicle is read here to pick the
	/// initial paint and the paint list.
	/// </summary>
	public override void OnFadeInStarted()
	{
		base.OnFadeInStarted();
		
		List<Transform> list = Grid.GetChildList();
		foreach(Transform t in list)
		{
			GameObject.DestroyImmediate(t.gameObject);
		}

		if(_current == null)
		{
			_current = _vehicle.GetPaint();
		}

		// Sorts a copy so the vehicle's own list order is untouched. Example: two paints with
		// equal unlock value, neither custom, priced 500 and 200, compare as 200 - 500 = -300, so
		// the cheaper one comes first.
		List<PaintProperties> paints = new List<PaintProperties>(_vehicle.Paints);
		paints.Sort(delegate(PaintProperties x, PaintProperties y) 
		{
			if(x.UnlockValue == y.UnlockValue)
			{
				// Within the same unlock value, custom paints are listed before regular ones.
				if(x.Custom && !y.Custom) return -1;
				if(y.Custom && !x.Custom) return 1;
				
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

		foreach(PaintProperties p in paints)
		{
			GameObject go = NGUITools.AddChild(Grid.gameObject, MenuItemPrefab);
			UILabel lab = go.GetComponentInChildren<UILabel>();
			lab.text = p.Name;

			Tag t = go.GetComponent<Tag>();
			t.ObjectValue = p;

			// Remembers the item for the current paint so Update can centre on it after layout.
			if(_current.ID == p.ID)
			{
				_initialCenterOn = go.transform;
			}
		}
		// Defers centring to Update because the panel anchors and grid positions are not final
		// until then.
		_init = true;
	}

	public override void ActivateSheet()
	{
		base.ActivateSheet();

		_vehicle = _data.GetVehicle(_local.VehicleID);
		_customPrevColor = _vehicle.CustomColor;
		_customNewColor = _customPrevColor;

		CustomPaintUI.SetActive(false);
	}

	public override void DeactivateSheet()
	{
		base.DeactivateSheet();
		
		if(_data)
		{
			_local.Save(_data);
		}
	}
	
	void OnCenterFinished()
	{
		GameObject go = CoC.centeredObject;
		// Nothing is done if the centred object is not a paint item carrying a Tag.
		if(go == null) return;
		
		Tag t = go.GetComponent<Tag>();
		if(t == null) return;
		
		// Every label is reset before the centred one is highlighted, so exactly one label carries
		// CenteredColor.
		for(int i = 0; i < Grid.transform.childCount; i++)
		{
			Transform childTrans = Grid.transform.GetChild(i);
			UILabel label = childTrans.GetComponentInChildren<UILabel>();
			label.color = DefaultColor;
		}
		
		UILabel lab = go.GetComponentInChildren<UILabel>();
		lab.color = CenteredColor;
		
		PaintProperties p = t.ObjectValue as PaintProperties;
		UpdateBuySellInfo(p);
		_current = p;

		// A custom paint shows the colour being edited, not the saved one, and the sliders are
		// synced to that colour.
		if(p.Custom)
		{
			p.Mat.color = _customNewColor;
			RedSlider.value = _customNewColor.r;
			GreenSlider.value = _customNewColor.g;
			BlueSlider.value = _customNewColor.b;
		}

		CustomPaintUI.SetActive(p.Custom);
	}

	/// <summary>
	/// Also previews the paint on the vehicle and, for an owned regular paint, makes it the active
	/// paint just by centring it.
	/// </summary>
	private void UpdateBuySellInfo(PaintProperties p)
	{
		// A negative price counts as locked just like an unaffordable one.
		bool locked = (p.Price > _local.Funds) || p.Price < 0;
		UILabel label = BuySellBtn.GetComponentInChildren<UILabel>();
		// Custom paints always show "Buy" even when owned, so a new colour can be purchased again.
		if(p.Owned && !p.Custom)
		{
			label.text = "Owned";
			label.color = DefaultColor;
			ItemPrice.text = string.Empty;
			_vehicle.ActivePaint = p.ID;
		}
		else
		{
			label.text = "Buy";
			label.color = Color.green;
			if(p.Price > 0)
			{
				ItemPrice.text = "$" + p.Price.ToString();
			}
			else
			{
				ItemPrice.text = string.Empty;
			}

			WidgetHelper w = Locked.GetComponent<WidgetHelper>();
			// Example: price 1500 with funds 1000 shows "$500 needed".
			if(p.Price > _local.Funds)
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
		// An owned custom paint stays buyable as long as it is not locked.
		BuySellBtn.isEnabled = (!p.Owned && !locked) || (p.Custom && !locked);
		BuySellBtn.UpdateColor(true);

		_vim.SetPaint(p);
	}

	public void OnBuySellButton()
	{
		// Disabled until the response arrives so the request cannot be sent twice.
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
			
			// Looks up the paint by the id in the response, since the player may have centred a
			// different paint while the request was pending.
			PaintProperties p = _vehicle.GetPaint(id);
			p.Owned = true;
			
			// Buying a custom paint commits the edited colour to the vehicle and makes it the new
			// baseline.
			if(p.Custom)
			{
				_vehicle.CustomColor = _customNewColor;
				_customPrevColor = _customNewColor;
			}
			
			// Only refreshes, activates and saves when the bought paint is still centred.
			if(_current == p)
			{
				UpdateBuySellInfo(p);
				_vehicle.ActivePaint = _current.ID;
				_local.Save(_data); // Auto Save
			}
            _manager.Notification.Add("You bought '" + p.Name + "'", true);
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
	{
		if(r.IsResponseSuccess())
		{
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			
			int id = SSTools.GetDictInt("itemid", r.Dict);
			
			PaintProperties p = _vehicle.GetPaint(id);
			p.Owned = false;
			if(_current == p)
            {
                // Setting the active paint to 0 clears it when the sold paint was the one centred.
                _vehicle.ActivePaint = 0;
            }
			
			_local.Save(_data); // Auto Save
            _manager.Notification.Add("You sell your '" + p.Name + "'", true);
			Funds.text = "$" + _local.Funds.ToString();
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

	/// <summary>
	/// UIProgressBar.current is the slider that raised the event; the handler does nothing while
	/// the sheet is hidden.
	/// </summary>
	public void OnCustomPaint_Red()
	{
		if(_sheetVisible)
		{
			Transform t = SSTools.FindChildTransform("Glow", UIProgressBar.current.transform, true);
			UISprite s = t.GetComponent<UISprite>();
			// The slider's glow shows only its own channel, for example a value of 0.5 gives dark
			// red.
			s.color = new Color(UIProgressBar.current.value, 0f, 0f);

			Color c = _current.Mat.color;
			c.r = UIProgressBar.current.value;
			// Writing to the material previews the colour live; _customNewColor holds it unsaved
			// until a purchase succeeds.
			_current.Mat.color = c;
			_customNewColor = c;
		}
	}
	public void OnCustomPaint_Green()
	{
		if(_sheetVisible)
		{
			Transform t = SSTools.FindChildTransform("Glow", UIProgressBar.current.transform, true);
			UISprite s = t.GetComponent<UISprite>();
			s.color = new Color(0f, UIProgressBar.current.value, 0f);
			
			Color c = _current.Mat.color;
			c.g = UIProgressBar.current.value;
			_current.Mat.color = c;
			_customNewColor = c;
		}
	}
	public void OnCustomPaint_Blue()
	{
		if(_sheetVisible)
		{
			Transform t = SSTools.FindChildTransform("Glow", UIProgressBar.current.transform, true);
			UISprite s = t.GetComponent<UISprite>();
			s.color = new Color(0f, 0f, UIProgressBar.current.value);
			
			Color c = _current.Mat.color;
			c.b = UIProgressBar.current.value;
			_current.Mat.color = c;
			_customNewColor = c;
		}
	}

    public void OnBuyIAP()
    {
        DoBuyIAP(_current.IAPId);
    }

    /// <summary>
    /// On a successful store purchase the buy/lock widgets are refreshed for the centred paint.
    /// </summary>
    public override void OnBuyIAPCompleted(APIResponse r)
    {
        base.OnBuyIAPCompleted(r);
        if(r.IsResponseSuccess())
        {
            UpdateBuySellInfo(_current);
        }
    }

    /// <summary>
    /// Gives the shop the centred paint's store product so it opens on that item.
    /// </summary>
    protected override string GetActiveIAPItem()
    {
        if(_current != null && !string.IsNullOrEmpty(_current.IAPId))
        {
            return _current.IAPId;
        }
        return base.GetActiveIAPItem();
    }
}
