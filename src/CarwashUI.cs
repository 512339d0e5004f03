/*
 * Car wash dialog. Show stores three callbacks, labels the pay button with the given amount,
 * enables the free-wash button only when ads are available, fades in and registers all child
 * widgets. Each button runs its callback once and hides the dialog, and _done blocks further
 * presses until the next Show.
 */
using UnityEngine;
using static SSTools;

public class CarwashUI : MonoBehaviour 
{
  public UILabel PayLbl;
  public UILabel AdLbl;
  
  private bool   _done;

  private Callback _onBuyCallback;
  private Callback _onAdsCallback;
  private Callback _onCancelCallback;

  public void OnBuyMoney()
  {
    if(_done)
      return;

    if(_onBuyCallback != null)
      _onBuyCallback();
      
    Hide();
  }

  public  void OnBuyAds()
  {
    if(_done)
      return;

    if(_onAdsCallback != null)
      _onAdsCallback();
      
    Hide();
  }

  void Hide()
  {
    TweenAlpha ta = GetComponent<TweenAlpha>();
    ta.SetOnFinished(() =>
                     {
                       gameObject.SetActive(false);
                     });
    ta.PlayReverse();

    UIHelper.Instance.RemoveAll(transform);
    
    _done = true;
  }

  public void OnBuyCancel()
  {
    if(_done)
      return;

    // Cancel hides before its callback runs, while buy and ad run their callback first.
    Hide();

    if(_onCancelCallback != null)
      _onCancelCallback();
  }

  public void Show(int adValue, bool ads, Callback buyMoneyCallback, Callback buyAdsCallback, Callback cancelCallback)
  {
    _done = false;
    _onBuyCallback = buyMoneyCallback;
    _onAdsCallback = buyAdsCallback;
    _onCancelCallback = cancelCallback;
    
    gameObject.SetActive(true);
    AdLbl.text = ads ? "Free Wash!" : "Free wash not available!";     
    PayLbl.text = "Pay $" + adValue.ToString();

    UIButton button = AdLbl.GetComponentInParent<UIButton>();
    button.isEnabled = ads;
  
    TweenAlpha ta = GetComponent<TweenAlpha>();
    // Clearing the finish handlers stops an earlier Hide from deactivating the reopened panel.
    ta.onFinished.Clear();
    ta.value = 0.0f;
    ta.PlayForward();

    UIHelper.Instance.AddAll(transform, true);
  }
}
