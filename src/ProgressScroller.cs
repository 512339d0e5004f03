/*
 * Counts a label from ValueBegin to ValueEnd in timed steps, pulsing a TweenScale and optionally
 * filling a slider on each step, then calls a completion callback. PlayProgress picks a step size
 * that gives about Duration / StepDuration steps and schedules repeated vp_Timer calls to
 * OnStepCompleted, which advances and clamps the value.
 */
using UnityEngine;
using System;
using static SSTools;

public class ProgressScroller : MonoBehaviour 
{
    public UILabel ActiveValue;
    public UISlider Progress;
    public int ProgressBegin;
    public int ProgressEnd;
    public int ValueBegin;
    public int ValueEnd;
    public float Duration = 5.0f;
    public float StepDuration = 0.25f;
    public bool ShowSign = false;

    protected int _current;
    protected vp_Timer _timer;
    protected int _step;
    protected TweenScale _tws;
    protected bool _init = false;

    Callback _onCompleted;

    public void Awake()
    {
        Init();
    }

    void Init()
    {
        if ( _init )
            return;
        _init = true;
        if ( ReferenceEquals( ActiveValue, null ) )
            ActiveValue = GetComponent<UILabel>();
        ActiveValue.text = string.Empty;
        _tws = ActiveValue.GetComponent<TweenScale>();
    }

    public void PlayProgress( Callback completed =null)
    {
        Init();
        if ( _timer )
            _timer.Cancel();
        _onCompleted = completed;
        int inc = ValueEnd - ValueBegin;
        // Example: Duration 5 and StepDuration 0.25 give 20 steps. A range of 45 then gives step 3
        // and 15 ticks, and -45 gives step -3 and also 15. A range of 0 shows the value and
        // completes immediately.
        int tosteps = Mathf.RoundToInt( Duration / StepDuration );
        _tws.duration = StepDuration;
        _step = Mathf.Clamp( Mathf.CeilToInt( Mathf.Abs( inc )/ (float)tosteps ), 1, int.MaxValue );
        if ( inc < 0 )
            _step = -_step;
        _current = ValueBegin;
        int count = Mathf.CeilToInt( inc / ( float )( _step ) );
        if ( count == 0 )
        {
            ActiveValue.text = ( ShowSign ? (_current >= 0 ? "+" : string.Empty) : string.Empty )+ _current.ToString();
            if ( _onCompleted != null )
                _onCompleted();
        }
        else
            _timer = vp_Timer.In( StepDuration, OnStepCompleted, count, StepDuration );
    }

    void OnStepCompleted()
    {
        _current += _step;
        // Clamps an overshoot; for example, a range of 10 with step 3 shows 3, 6, 9, 10.
        if ( _step > 0 ? _current > ValueEnd : _current < ValueEnd )
            _current = ValueEnd;
        ActiveValue.text = ( ShowSign ? ( _current >= 0 ? "+" : string.Empty ) : string.Empty ) + _current.ToString();
        UpdateProgress();

        _tws.ResetToBeginning();
        _tws.PlayForward();

        if ( _current == ValueEnd )
        {
            if ( _onCompleted != null )
            {
                // Cleared before the call, so a callback that starts a new PlayProgress keeps its
                // own new callback.
                Callback completed = _onCompleted;
                _onCompleted = null;
                completed();
            }
        }
    }

    public void Reset()
    {
        _current = 0;
        ValueBegin = 0;
        ValueEnd = 0;
        ActiveValue.text = string.Empty;
        _tws.ResetToBeginning();
        if ( Progress && ProgressEnd != 0 )
            Progress.value = Mathf.Clamp01(( float )( ProgressBegin + _current ) / ( float )ProgressEnd);
    }

    protected virtual void UpdateProgress()
    {
        if ( !Progress )
            return;
        // A zero ProgressEnd skips the update, avoiding a division by zero.
        if ( ProgressEnd == 0 )
            return;
        Progress.value = Mathf.Clamp01( ( float )( ProgressBegin + _current ) / ( float )ProgressEnd );
    }
}
