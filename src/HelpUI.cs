/*
 * Shows a fading panel that offers paid help or free help from a rewarded video, and routes the
 * player's choice to the callbacks given to Show. The _done flag lets only the first choice count
 * while the panel fades out. Hide deactivates the object once the reverse fade ends.
 */
using UnityEngine;

public class HelpUI : MonoBehaviour
{
    public UILabel PayLbl;
    public UILabel AdLbl;

    private bool _done;
    private SSTools.Callback _onBuyCallback;
    private SSTools.Callback _onAdsCallback;
    private SSTools.Callback _onCancelCallback;


    public void OnBuyMoney()
    {
        if (_done)
            return;

        if ( _onBuyCallback != null)
           _onBuyCallback();

        Hide();
    }

    public void OnBuyAds()
    {
        if (_done)
            return;

        if ( _onAdsCallback != null)
            _onAdsCallback();

        Hide();
    }

    void Hide()
    {
        TweenAlpha alpha = GetComponent<TweenAlpha>();
        alpha.SetOnFinished(delegate ()
        {
            gameObject.SetActive(false);
        });
        alpha.PlayReverse();
        _done = true;

        UIHelper.Instance.RemoveAll(transform);

    }

    public void OnBuyCancel()
    {
        if (_done)
            return;

        // Unlike the other two choices, this one hides the panel before its callback runs.
        Hide();

        if (_onCancelCallback != null)
            _onCancelCallback();
    }

    public void Show(int adValue, bool ads, SSTools.Callback buyMoneyCallback, SSTools.Callback buyAdsCallback, SSTools.Callback cancelCallback)
    {
        _done = false;

        _onBuyCallback = buyMoneyCallback;
        _onAdsCallback = buyAdsCallback;
        _onCancelCallback = cancelCallback;

        gameObject.SetActive(true);
        AdLbl.text = ads ? "Free Help!" : "Free help not available!";
        // rewarded video ads
        PayLbl.text = "Pay $" + adValue.ToString();

        UIButton ad = AdLbl.GetComponentInParent<UIButton>();
        ad.isEnabled = ads;

        TweenAlpha alpha = GetComponent<TweenAlpha>();
        // Clears the deactivate step left by an earlier Hide, so the panel is not switched off
        // when this fade-in ends.
        alpha.onFinished.Clear();
        alpha.value = 0.0f;
        alpha.PlayForward();
        UIHelper.Instance.AddAll(transform, true);

    }

}
