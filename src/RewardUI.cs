/*
 * Shows the end-of-round reward panel: three ProgressScrollers count up from 0, together with
 * booster text, an optional emergency-patient button and an ad button. Ad rewards reported through
 * UpdateAdStatus collect in _admoney, and once the reward count has finished, OnRewardCompleted
 * replays it from the old total to the new one. OnOk passes the combined total to the ok callback
 * and fades the panel out, and _done blocks further OK or navigation calls.
 */
using UnityEngine;
using static SSTools;

/// <summary>
/// <para>
/// The reward UI...
/// </para>
/// </summary>
public class RewardUI : MonoBehaviour 
{
    public UILabel AdLbl;
    public ProgressScroller Reward;
    public ProgressScroller Unlocks;
    public ProgressScroller Bonus;
    public GameObject[] ActiveBooster;
    public UILabel BoosterReward;
    public UIButton Emergency;

    bool _done;
    bool _animDone;
    int _baseReward = 0;
    /// <summary>
    /// Ad money that has not yet been added to the displayed reward.
    /// </summary>
    int _admoney = 0;
    string _emergencySprite;

    Callback _onAdCallback;
    CallbackArg _onOkCallback;

    public void OnOk()
    {
        if ( _done )
            return;
        if( _onOkCallback != null )
            _onOkCallback.Invoke( _baseReward + _admoney );
        Hide();
    }

    void Hide()
    {
        TweenAlpha tw = GetComponent<TweenAlpha>();
        // The panel is deactivated only after the fade-out tween finishes.
        tw.SetOnFinished( () => { gameObject.SetActive( false ); } );
        tw.PlayReverse();
        _done = true;

        UIHelper.Instance.RemoveAll( transform );
    }

    public void OnBonus()
    {
        if ( _onAdCallback != null ) _onAdCallback();
    }

    public void OnNavigateEmergency()
    {
        if ( _done )
            return;

        Tag t = UIButton.current.GetComponent<Tag>();
        var gm = GameManager.Instance() as IWGameManager;
        // The clicked button's Tag carries the patient set in Show.
        gm.OnNavigateToEmergency( t.ObjectValue as PatientObjectData );
        OnOk();
    }

    public void Show( int adValue, bool ads, int reward, int unlocks, int bonus, int activebooster,int nbooster, PatientObjectData pod, CallbackArg okCallback, Callback adCallback)
    {
        _done = false;
        _admoney = 0;
        _baseReward = reward;
        _animDone = false;
        _onAdCallback = adCallback;
        _onOkCallback = okCallback;

        Reward.ValueBegin = 0;
        Reward.ValueEnd = reward;

        Unlocks.ValueBegin = 0;
        Unlocks.ValueEnd = unlocks;

        Bonus.ValueBegin = 0;
        Bonus.ValueEnd = bonus;

        Reward.PlayProgress( OnRewardCompleted );
        Unlocks.PlayProgress();
        Bonus.PlayProgress();

        foreach ( GameObject go in ActiveBooster )
            go.SetActive( activebooster > SSTools.Seconds() && nbooster==0 );
        int time = SSTools.Seconds();
        BoosterReward.gameObject.SetActive( nbooster > 0  ||  activebooster > time );
        if ( nbooster > 0 )
            BoosterReward.text = "[ff0000]BONUS![-][FFFF00] " + nbooster + " minute credit booster received![-]";
        else
            BoosterReward.text = "[FFFF00]credit booster remaining "+SSTools.FormatTime(activebooster - time) + "![-]";

        Tag t = Emergency.GetComponent<Tag>();
        if ( pod != null )
        {
            t.ObjectValue = pod;
            WidgetHelper helper = Emergency.GetComponent<WidgetHelper>();
            UILabel lbl = helper.Widgets[0] as UILabel;
            UISprite spr = helper.Widgets[1] as UISprite;
            // Restores the sprite name saved the first time the button was blanked.
            if ( _emergencySprite != null )
                spr.spriteName = _emergencySprite;
            lbl.text = pod.Name + ", " + pod.LastGPSDistance + " km";
            // Category 1 is dark green, 3 is red, and 2 or any other value is orange.
            if ( pod.Category == 1 )
            {
                lbl.color = SSTools.darkgreen;
                spr.color = SSTools.darkgreen;
            }
            else if ( pod.Category == 2 )
            {
                lbl.color = SSTools.orange;
                spr.color = SSTools.orange;
            }
            else if ( pod.Category == 3 )
            {
                lbl.color = Color.red;
                spr.color = Color.red;
            }
            else
            {
                lbl.color = SSTools.orange;
                spr.color = SSTools.orange;
            }
        }
        else
        {
            t.ObjectValue = null;
            WidgetHelper helper = Emergency.GetComponent<WidgetHelper>();
            UILabel lbl = helper.Widgets[0] as UILabel;
            UISprite spr = helper.Widgets[1] as UISprite;
            lbl.text = string.Empty;
            // Saves the original sprite name only once, before the first overwrite with "Empty".
            if ( _emergencySprite == null )
                _emergencySprite = spr.spriteName;
            spr.spriteName = "Empty";
        }

        Emergency.isEnabled = ( pod != null );

        gameObject.SetActive( true );
        AdLbl.text = ads ? "+$" + adValue : "Free credits not available!";
        UIButton ad = AdLbl.GetComponentInParent<UIButton>();
        ad.isEnabled = ads;

        TweenAlpha tw = GetComponent<TweenAlpha>();
        // Clears the handler left by Hide, so the fade-in does not deactivate the panel when it
        // finishes.
        tw.onFinished.Clear();
        tw.value = 0;
        tw.PlayForward();

        UIHelper.Instance.AddAll( transform, true );
    }

    public void UpdateAdStatus( bool ads, int adValue, bool reward )
    {
        AdLbl.text = ads ? "+$" + adValue : "Free credits not available!";
        UIButton ad = AdLbl.GetComponentInParent<UIButton>();
        ad.isEnabled = ads;
        if ( reward == true )
        {
            _admoney += adValue;
            // Money that arrives while the count is still running waits until OnRewardCompleted
            // runs at the end of that animation.
            if ( _animDone == true )
                OnRewardCompleted();
        }
    }

    void OnRewardCompleted()
    {
        if ( _done )
            return;
        // Example: base 100 with a pending 50 counts from 100 to 150 and sets the base to 150.
        // Each finished count checks again for more ad money.
        if ( _admoney > 0 )
        {
            Reward.ValueBegin = _baseReward;
            Reward.ValueEnd = _admoney + _baseReward;
            _baseReward += _admoney;
            _admoney = 0;
            _animDone = false;
            Reward.PlayProgress( OnRewardCompleted );
        }
        else
            _animDone = true;
    }
}
