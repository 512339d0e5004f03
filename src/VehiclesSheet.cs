/*
 * Presents the vehicle catalogue as a centering scroll list and handles buying and selling the
 * vehicle in the centre. OnFadeInStarted rebuilds the grid from _data.Vehicles and remembers the
 * item for the current vehicle. The next Update then lays out the grid and centers on that item.
 * Each finished centering runs OnCenterFinished, which recolours the labels, spawns that vehicle
 * in the garage, refreshes the buy/sell controls and makes it _current. The buy/sell button sends
 * a server request, and its callback updates funds, ownership and the saved selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehiclesSheet : SSMenuSheet
{
	public GameObject VehicleMenuItemPrefab;
	public UIGrid Grid;
	public UICenterOnChild CoC;
	public UILabel ItemPrice;
	public UIButton BuySellBtn;
	public Color CenteredColor;
	public Color DefaultColor;
	public GarageSheet Garage;

	/// <summary>
	/// Set by OnFadeInStarted so that the next Update performs the deferred layout and centering
	/// exactly once.
	/// </summary>
	bool _init;
	/// <summary>
	/// Grid item whose tagged vehicle has the same ID as _current. It keeps the previous value if
	/// no item matches.
	/// </summary>
	Transform _initialCenterOn;
	/// <summary>
	/// Vehicle shown in the centre. It is null before the first fade-in and after OnPrevButton, and
	/// OnFadeInStarted then reloads it from the saved VehicleID.
	/// </summary>
	VehicleProperties _current;

	protected override void Awake ()
	{
		base.Awake ();
		// Every completed centering, whether from the initial CenterOn or from the player
		// dragging, goes through OnCenterFinished.
		CoC.onFinished += OnCenterFinished;
	}

	protected override void Update ()
	{
		base.Update ();

		if (_init) {
			_init = false;
			
			// Anchors are refreshed and the grid repositioned before CenterOn, so centering uses
			// the final child positions.
			var p = NGUITools.FindInParents<UIPanel>(Grid.gameObject);
			
			p.UpdateAnchors();
			Grid.Reposition();
			CoC.CenterOn(_initialCenterOn);
		}
	}

	public void OnChangeVehicle ()
	{
	}

	public override void OnFadeInStarted ()
	{
		base.OnFadeInStarted ();

		if (_current == null) {
			_current = _data.GetVehicle (_local.VehicleID);
		}

		List<Transform> vehicles = Grid.GetChildList ();

		foreach (Transform trans in vehicles) {
			// DestroyImmediate removes the old items at once, so they no longer count as grid
			// children when the new items are added and positioned.
			DestroyImmediate (trans.gameObject);
		}

		foreach (var vp in _data.Vehicles) {
			GameObject go = NGUITools.AddChild (Grid.gameObject, VehicleMenuItemPrefab);
			UILabel label = go.GetComponentInChildren<UILabel>();

			label.text = vp.Name;

			Tag tag = go.GetComponent<Tag> ();

			// The item carries its VehicleProperties in the Tag, and OnCenterFinished reads it
			// back.
			tag.ObjectValue = vp;

			if(_current.ID == vp.ID)
			{
				_initialCenterOn = go.transform;
			}
		}

		_init = true;
	}

	public override void DeactivateSheet ()
	{
		base.DeactivateSheet ();
		if(_data) 
		{
			_local.Save(_data);
		}
	}

	void OnCenterFinished()
	{
		GameObject o = CoC.centeredObject;

		if (o == null) {
			return;
		}
		
		Tag tag = o.GetComponent<Tag> ();
		
		if (tag == null) {
			return;
		}

		// Every label is reset first, so only the centered item keeps CenteredColor.
		for (int i = 0; i < Grid.transform.childCount; i++) {
			Transform trans = Grid.transform.GetChild(i);

			var label = trans.GetComponentInChildren<UILabel>();
			label.color = DefaultColor;
		}

		UILabel centeredLabel = o.GetComponentInChildren<UILabel>();

		centeredLabel.color = CenteredColor;
		
		VehicleProperties vp = tag.ObjectValue as VehicleProperties;

		Garage.SpawnVehicle (vp.ID);

		UpdateBuySellInfo (vp);

		_current = vp;
	}

	void UpdateBuySellInfo(VehicleProperties vp)
	{
		// Locked when patients or funds fall short or the price is negative. For example, Price
		// 500 with Funds 300 is locked, and the hint below reads "$200 needed".
		bool locked = ((vp.UnlockValue > _local.Patients) || (vp.Price > _local.Funds) || (vp.Price < 0));

		var label = BuySellBtn.GetComponentInChildren<UILabel>();

		if(vp.Owned)
		{
			// Centering on an owned vehicle also selects it, and DeactivateSheet saves that
			// selection.
			_local.VehicleID = vp.ID;

			label.text = "Owned";
			ItemPrice.text = string.Empty;
			label.color = DefaultColor;
		} else 
		{
			label.text = "Buy";
			label.color = Color.green;
		
			if(vp.Price > 0) 
			{
				ItemPrice.text = "$" + vp.Price.ToString();
			}
			else 
			{
				ItemPrice.text = string.Empty;
			}
		
			WidgetHelper wh = Locked.GetComponent<WidgetHelper>();

			// The hint shows the first shortfall in this order: patients, then funds, then the IAP
			// description for a negative price.
			if(vp.UnlockValue > _local.Patients)
			{
				(wh.Widgets[0] as UILabel).text = (vp.UnlockValue - _local.Patients).ToString() + " fires, $" + vp.Price;
			}
			else if(vp.Price > _local.Funds)
			{
				(wh.Widgets[0] as UILabel).text = "$" + (vp.Price - _local.Funds).ToString() + " needed";
			}
			else if(vp.Price < 0)
			{
				if(!string.IsNullOrEmpty(vp.IAPId))
				{
					UnityEngine.Purchasing.Product prod = IAPManager.Instance.GetProduct(vp.IAPId);
					
					(wh.Widgets[0] as UILabel).text = prod.metadata.localizedDescription;
				}
				else 
				{
					(wh.Widgets[0] as UILabel).text = string.Empty;
				}
			} 
			else 
			{
				(wh.Widgets[0] as UILabel).text = string.Empty;
			}
		}

		BuyIAP.SetActive (!string.IsNullOrEmpty (vp.IAPId) && !vp.Owned);

		Locked.SetActive (locked && !vp.Owned);

		// Enabled only for a vehicle that is neither owned nor locked.
		BuySellBtn.isEnabled = !vp.Owned && !locked;
		BuySellBtn.UpdateColor (true);
	}

	public void OnBuySellButton ()
	{
		if (_current.Owned) {
			var dict = new Dictionary<string, object>();
			dict.Add ("itemid", _current.ID);
			dict.Add ("id", _local.ActiveProfile.ID);
			_api.SendRequest("/sellvehicle/", dict, SellVehicleCallback);
		}
		else 
		{
			// Disabled while the buy request is pending; a later UpdateBuySellInfo sets it again.
			BuySellBtn.isEnabled = false;

			var dict = new Dictionary<string, object>();
			dict.Add ("itemid", _current.ID);
			dict.Add ("id", _local.ActiveProfile.ID);
			_api.SendRequest("/buyvehicle/", dict, BuyVehicleCallback);
		}
	}
	
	void BuyVehicleCallback(APIResponse r)
	{
		if(r.IsResponseSuccess())
		{
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);

			int itemid = SSTools.GetDictInt("itemid", r.Dict);

			// The vehicle is looked up by the ID the server returns, because the player may have
			// centered another one meanwhile. The UI is refreshed only if it is still the one
			// shown.
			VehicleProperties current = _data.GetVehicle(itemid);

			current.Owned = true;
			// A newly bought vehicle starts with a full tank.
			current.Fuel = current.Tank;

			if(_current == current){
				_local.VehicleID = _current.ID;

				_local.Save(_data);
				
				UpdateBuySellInfo(_current);
			}
			
			_manager.Notification.Add("You bought '" + current.Name + "'", true);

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
	
	void SellVehicleCallback(APIResponse r)
	{
		if(r.IsResponseSuccess())
		{
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			
			int itemid = SSTools.GetDictInt("itemid", r.Dict);
			
			VehicleProperties current = _data.GetVehicle(itemid);
			
			current.Owned = false;
			
			if(_current == current){
				// Selling the shown vehicle moves the selection to the first owned vehicle in
				// catalogue order, or to -1 if none is left.
				_local.VehicleID = -1;

				foreach(var v in _data.Vehicles) 
				{
					if(v.Owned)
					{
						_local.VehicleID = v.ID;
						break;
					}
				}

				UpdateBuySellInfo(_current);
			}
			
			_local.Save(_data);

			_manager.Notification.Add("You sell your '" + current.Name + "'", true);

			UpdateFunds();
		}
		else if(r.Error == "errNoItem")
		{
			_manager.Notification.Add("You don't own this vehicle!", false);
		} else {
			_manager.Notification.Add("Transaction failed, please try again later!", false);
		}
	}

	public void OnBuyIAP()
	{
		DoBuyIAP (_current.IAPId);
	}

	public override void OnBuyIAPCompleted (APIResponse r)
	{
		base.OnBuyIAPCompleted (r);

		if(r.IsResponseSuccess())
		{
			UpdateBuySellInfo (_current);
		}
	}

	public override void OnPrevButton ()
	{
		// Cleared so that the next fade-in starts again from the saved selection.
		_current = null;

		base.OnPrevButton ();
	}

	protected override string GetActiveIAPItem ()
	{
		// Offers the shown vehicle's IAP item when it has one; otherwise the base sheet decides.
		if(_current != null && !string.IsNullOrEmpty (_current.IAPId)) {
			return _current.IAPId;
		}
		
		return base.GetActiveIAPItem ();
	}
}
