/*
 * Rating prompt that fades in with a TweenAlpha, runs the ok or cancel callback, then fades out
 * and deactivates its object when the reverse tween ends.
 */
using UnityEngine;

public class RateUI : MonoBehaviour
{
    public UILabel Description;

    SSTools.Callback _okCallback;
    SSTools.Callback _cancelCallback;

    EventDelegate _onFinishedDelegate;

	void Hide()
    {
        TweenAlpha ta = GetComponent<TweenAlpha>();
        // The delegate is cached so OnFinished can remove that same instance.
        if(_onFinishedDelegate == null)
        {
            _onFinishedDelegate = new EventDelegate(OnFinished);
        }
        ta.SetOnFinished(_onFinishedDelegate);
        ta.PlayReverse();
    }

    void OnFinished()
    {
        TweenAlpha ta = GetComponent<TweenAlpha>();
        // Unhooks itself so the next forward fade-in does not deactivate the prompt when it
        // finishes.
        ta.RemoveOnFinished(_onFinishedDelegate);

        gameObject.SetActive(false);
    }

    public void OnOk()
    {
        if(_okCallback != null)
        {
            _okCallback();
        }
        Hide();
    }

    public void OnCancel()
    {
        if(_cancelCallback != null)
        {
            _cancelCallback();
        }
        Hide();
    }

    public void Show(int adValue, SSTools.Callback okCallback, SSTools.Callback cancelCallback)
    {
        // The promised reward is five times the ad value, for example 20 becomes $100.
        Description.text =  "Like the game? Please rate us and get $" + (adValue*5).ToString() + " in game funds!";

        _okCallback = okCallback;
        _cancelCallback = cancelCallback;

	    gameObject.SetActive(true);

        TweenAlpha ta = GetComponent<TweenAlpha>();
        // Clears any leftover hide handler before fading in, so showing does not end in
        // deactivation.
        ta.onFinished.Clear();
        ta.value = 0f;
        ta.PlayForward();
    }
}
