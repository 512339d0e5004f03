/*
 * Popup for a rewarded-video offer. Show sets the text for the offer type, stores the callbacks
 * and fades in; OK or Cancel invokes its callback, then fades out and deactivates the object once
 * the fade ends.
 */
using UnityEngine;

public class OfferUI : MonoBehaviour {
//================   public members   ===============
    public UILabel Description;

//==================   members   ====================
    private SSTools.CallbackArg _okCallback;
    private SSTools.Callback _cancelCallback;
    private EventDelegate _onFinishedDelegate;
    private int _type;

//================   public methods   ===============
    private void Hide()
    {
        TweenAlpha ta = GetComponent<TweenAlpha>();
        // Created once so the same delegate can be removed in OnFinished.
        if(_onFinishedDelegate == null)
            _onFinishedDelegate = new EventDelegate(OnFinished);
        ta.SetOnFinished(_onFinishedDelegate);

        ta.PlayReverse();
    }
    private void OnFinished()
    {
        TweenAlpha ta = GetComponent<TweenAlpha>();
        ta.RemoveOnFinished(_onFinishedDelegate);
        gameObject.SetActive(false);
    }
    public void OnOk()
    {
        // The stored type is handed back, and OnOfferOk casts it to int.
        if(_okCallback != null)
            _okCallback(_type);
        Hide();
    }
    public void OnCancel()
    {
        if(_cancelCallback != null)
            _cancelCallback();
        Hide();
    }
    public void Show(int type, int adValue, SSTools.CallbackArg okCallback, SSTools.Callback cancelCallback)
    {
        _type = type;
        // Types other than 1 to 3 leave the previous description text.
        if(type == 1)
            Description.text = "Watch video and get [FFFF00]$" + adValue.ToString() + "[-] in game funds!";
        else if(type == 2)
            Description.text = "Watch video\nto burn instantly [FF0000]1000KG[-] garbage!";
        else if(type == 3)
            Description.text = "Watch video and get your vehicle cleaned!";

        _okCallback = okCallback;
        _cancelCallback = cancelCallback;
        gameObject.SetActive(true);

        TweenAlpha ta = GetComponent<TweenAlpha>();
        // Clearing the list drops a pending hide, so a fade-out interrupted by Show does not
        // deactivate the reopened popup.
        ta.onFinished.Clear();
        ta.value = 0;
        ta.PlayForward();
    }
}
