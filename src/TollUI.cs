/*
 * Panel asking the player to pay a toll or ferry fee with money, take a free ticket through an ad,
 * or cancel. Show stores the three callbacks, fills the labels and fades the panel in; the first
 * button pressed runs its callback and Hide fades the panel out, and _done turns every later press
 * into a no-op until the next Show.
 */
using UnityEngine;

public class TollUI : MonoBehaviour
{
    public UILabel PayLbl;

    public UILabel AdLbl;

    public UILabel DescLbl;

    private bool _done;


    /// <summary>
    /// The callback runs before Hide here, while OnBuyCancel hides first.
    /// </summary>
    public void OnBuyMoney()
    {

        if (_done)
        {
            return;
        }

        if (_onBuyCallback != null)
        {
            _onBuyCallback();
        }
        Hide();

    }

    public void OnBuyAds()
    {
        if (_done)
        {
            return;
        }

        if (_onAdsCallback != null)
        {
            _onAdsCallback();
        }
        Hide();

    }

    /// <summary>
    /// The object is deactivated only when the reverse fade ends, but _done is set at once so
    /// presses during the fade are ignored.
    /// </summary>
    private void Hide()
    {
        var ta = GetComponent<TweenAlpha>();
        ta.SetOnFinished(() =>
        {
            gameObject.SetActive(false);
        });
        ta.PlayReverse();
        _done = true;

        UIHelper.Instance.RemoveAll(transform);
    }

    public void OnBuyCancel()
    {
        if (_done)
        {
            return;
        }

        Hide();

        if (_onCancelCallback != null)
        {
            _onCancelCallback();
        }
    }


    public void Show(int adValue, IWTollGate tg, bool ads, SSTools.Callback buyMoneyCallback, SSTools.Callback buyAdsCallback, SSTools.Callback cancelCallback)
    {
        _done = false;
        _tg = tg;
        _onBuyCallback = buyMoneyCallback;
        _onAdsCallback = buyAdsCallback;
        _onCancelCallback = cancelCallback;

        gameObject.SetActive(true);

        AdLbl.text = ads ? "Free ticket!" : "Free ticket not available!";

        // The price is adValue scaled by the gate's PriceInAdValue and rounded, so 10 * 1.5 gives
        // "Pay $15".
        PayLbl.text = "Pay $" + Mathf.RoundToInt(adValue * tg.PriceInAdValue);

        if (tg.Ferry)
        {
            DescLbl.text = "To continue on ferry you have to pay ticket fee!";
        }
        else
        {
            DescLbl.text = "To continue on highway you have to pay toll fee!";
        }

        // Besides the label text, the ad button itself is disabled when no ad is available.
        var b = AdLbl.GetComponentInParent<UIButton>();
	   b.isEnabled = ads;

        var ta = GetComponent<TweenAlpha>();
        // Clearing onFinished drops the deactivation callback left by an earlier Hide, which would
        // otherwise switch the panel off when this fade-in ends.
        ta.onFinished.Clear();
        ta.value = 0.0f;
        ta.PlayForward();

        UIHelper.Instance.AddAll(transform, true);
    }

    private IWTollGate _tg;

    private SSTools.Callback _onBuyCallback;

    private SSTools.Callback _onAdsCallback;

    private SSTools.Callback _onCancelCallback;
}
