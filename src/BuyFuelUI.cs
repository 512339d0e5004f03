/*
 * Runs the fuel purchase dialog. Show stores the tank state and callbacks, fades the panel in and
 * registers its widgets. The slider handler keeps the fill at or above the current fuel and prices
 * the difference. The buy, ad and cancel handlers fire one callback and hide the panel, and _done
 * stops further presses until the next Show. The ad button takes two presses: the first previews
 * the fuel the ad value buys, the second buys it.
 */
using System;
using UnityEngine;
using static SSTools;

public class BuyFuelUI : MonoBehaviour 
{
  public UILabel Liters;
  public UILabel Price;
  public UISlider Tank;
  public UILabel PayAdsLbl;
  public GameObject[] StaticUIObjects;
  public UIWidget Thumb;
  private float _tankCapacity;
	private float _currentAmount;
	private float _fuelPrice = 1.012f;
  private int    _adValue;
  private bool   _adValuesActive;
#pragma warning disable 0414    
  private bool _done;
#pragma warning restore

	private CallbackArg _onBuyCallback;
	private CallbackArg _onAdsCallback;
  private Callback    _onCancelCallback;
	
	public void OnBuyMoney()
	{
    if(_done)
      return;
        
		float tankpercent = Tank.value;
		float tankAmount = tankpercent * _tankCapacity;
		// Example: capacity 400, current 100 and slider 0.5 give 200 in the tank, so (200 - 100) *
		// 1000 rounds to 100000; the callback gets this scaled integer, not liters.
		int toBuy = Mathf.RoundToInt((tankAmount - _currentAmount) * 1000);

    if(toBuy == 0)
      return;
		
		if (_onBuyCallback != null)
			_onBuyCallback(toBuy);
		
		Hide();
	}

	void OnBuyAds()
	{
		if (_done)
			return;

		float tankpercent = Tank.value;
		float tankAmount = tankpercent * _tankCapacity;
		int toBuy = Mathf.RoundToInt((tankAmount - _currentAmount) * 1000);

		if (toBuy == 0)
			return;

		if (_onAdsCallback != null)
			_onAdsCallback(toBuy);
	
		Hide();
	}

	public void SetAdsValues()
	{
		// Second press: the preview below raised the flag, so the ad purchase goes through.
		if (_adValuesActive)
			OnBuyAds();
		else
		{
			// Example: ad value 50 at price 1.25 buys 40 liters, so from 100 of 400 the slider
			// moves to 140 / 400 = 0.35.
			float liters = (float)_adValue / _fuelPrice;
			float newAmount = _currentAmount + liters;
			
			Tank.value = newAmount / _tankCapacity;
      Liters.text = Math.Round((_tankCapacity * Tank.value) - _currentAmount, 2).ToString();
      Price.text = "$" + Math.Round(((_tankCapacity * Tank.value) - _currentAmount) * _fuelPrice, 2).ToString();

      // Raised after the slider assignment, because OnFuelAmountChanged clears this flag if it
      // runs as the slider's change handler.
      _adValuesActive = true;
      PayAdsLbl.text = "Watch Ad & Add Fuel";
		}
	}
	void Hide()
	{
		TweenAlpha ta = GetComponent<TweenAlpha>();
		ta.SetOnFinished(() =>
			{
				gameObject.SetActive(false);
			});
		ta.PlayReverse();
    
    foreach(GameObject go in StaticUIObjects)
      UIHelper.Instance.Remove(go);
    
    UIHelper.Instance.RemoveWidget(Thumb);
    
		_done = true;
	}

	public void OnBuyCancel()
	{
		if (_done)
			return;
    
		Hide();
    
		if (_onCancelCallback != null)
			_onCancelCallback();
	}

	public void Show(float tankCapacity, float currentAmount, float fuelPrice, int adValue, bool ads, CallbackArg buyMoneyCallback, CallbackArg buyAdsCallback, Callback cancelCallback)
	{
		_done = false;
		_tankCapacity = tankCapacity;
		_currentAmount = currentAmount;
		_fuelPrice = fuelPrice;
		_adValue = adValue;
		_onBuyCallback = buyMoneyCallback;
		_onAdsCallback = buyAdsCallback;
    _onCancelCallback = cancelCallback;
    _adValuesActive = false;
    
		Tank.value = currentAmount / tankCapacity;
    Liters.text = "0.00";
    Price.text = "$0.00";
		
    gameObject.SetActive(true);
    PayAdsLbl.text = ads ? "Free Fuel!" : "Free fuel not available!";											
    
    UIButton button = PayAdsLbl.GetComponentInParent<UIButton>();
    button.isEnabled = ads;
    TweenAlpha ta = GetComponent<TweenAlpha>();
    ta.onFinished.Clear();
    ta.value = 0.0f;
    ta.PlayForward();

    foreach(GameObject go in StaticUIObjects)
      UIHelper.Instance.Add(go);
    
    UIHelper.Instance.AddWidget(Thumb, false);
	}
	
	public void OnFuelAmountChanged()
	{
    float newValue = UIProgressBar.current.value;
    float tankAmount = newValue * _tankCapacity;		
    float toBuy = tankAmount - _currentAmount;
    
    // Any manual slider move cancels a pending ad preview.
    if (_adValuesActive)
    {
      _adValuesActive = false;
      PayAdsLbl.text = "Ad";
    }

    // The slider cannot go below the fuel already in the tank, so it snaps back to that fill.
    if (tankAmount < _currentAmount)
    {
      //set the fuel amount to the minimum
      UIProgressBar.current.value = _currentAmount / _tankCapacity;
      return;
    }

    Liters.text = Math.Round(toBuy, 2).ToString();
    Price.text = "$" + Math.Round(toBuy * _fuelPrice, 2).ToString();
	}
}
