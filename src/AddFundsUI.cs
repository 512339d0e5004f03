/*
 * A fading dialog that offers store fund packs, a free reward for watching ads, and cancel. Show
 * stores the three callbacks, fills the labels and fades in. Hide sets _done, so each showing runs
 * at most one handler's callback; later presses return early until Show is called again.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class AddFundsUI : MonoBehaviour 
{
	public GameObject [] BuyFundsBtn;
	public UILabel AdsLbl;

	private int _adValue;
	private bool _done = false;
	private SSTools.CallbackArg _onBuyCallback;
	private SSTools.Callback _onAdsCallback;
	private SSTools.Callback _onCancelCallback;

	private void Hide()
	{
		TweenAlpha alpha = GetComponent<TweenAlpha>();
		// Deactivation waits for the reverse fade to end, and _done is set immediately so presses
		// during the fade are ignored.
		alpha.SetOnFinished(delegate () 
		{
			gameObject.SetActive(false);
		});
		alpha.PlayReverse();
		_done = true;
	}

	public void OnBuyCancel()
	{
		if(_done == true)
		{
			return;
		}
		Hide();

		if(_onCancelCallback != null)
		{
			_onCancelCallback();
		}
	}

	public void BuyFunds()
	{
		if(_done == true)
		{
			return;
		}
		if(_onBuyCallback != null)
		{
			// The pressed button's object name is passed on; Show uses the same names to look up
			// store products.
			_onBuyCallback(UIButton.current.name);
		}
		Hide();
	}

	public void BuyAds()
	{
		if(_done == true)
		{
			return;
		}
		if(_onAdsCallback != null)
		{
			_onAdsCallback();
		}
		Hide();
	}

	public void Show(int adValue, bool ads, SSTools.CallbackArg buyFundsCallback, SSTools.Callback buyAdsCallback,
		SSTools.Callback cancelCallback)
	{
		_done = false;
		_adValue = adValue;
		_onBuyCallback = buyFundsCallback;
		_onAdsCallback = buyAdsCallback;
		_onCancelCallback = cancelCallback;
		gameObject.SetActive(true);

		if((ads == true) && (adValue > 0))
		{
			AdsLbl.text = "Get Free $" + adValue.ToString() + "!";
		}
		else
		{
			AdsLbl.text = "Sorry, free funds not available!";
		}

		UIButton btn = AdsLbl.GetComponentInParent<UIButton>();
		// The button state follows only the ads flag, so with ads on and adValue 0 it stays
		// enabled under the unavailable text.
		btn.isEnabled = ads;

		foreach(GameObject obj in BuyFundsBtn)
        {
            UILabel lbl = obj.GetComponentInChildren<UILabel>();
            Product p = IAPManager.Instance.GetProduct(obj.name);
            // A button whose name has no store product keeps its current label.
            if(p == null)
            {
                continue;
            }
            if(Globals.BillerReady == true)
            {
                string price = p.metadata.localizedPriceString;
                lbl.text = "Buy " + p.metadata.localizedTitle + " (" + price + ")";
            }
            else
            {
                lbl.text = "Buy " + p.metadata.localizedTitle + " (???)";
            }
        }

		TweenAlpha alpha = GetComponent<TweenAlpha>();
		// This drops the deactivate handler that Hide left on the tween, which would otherwise
		// hide the dialog when the fade-in ends.
		alpha.onFinished.Clear();
		alpha.value = 0f;
		alpha.PlayForward();
	}
}
