/*
 * Cross-fades between menu sheets using one of two alpha overlays. A change plays the overlay in
 * reverse; on finishing, the old sheet is hidden and the new one shown, and the overlay then plays
 * forward. When that ends, the sheet is notified and any queued sheet is tried. Only one
 * transition runs at a time: a non-empty onFinished list on the active overlay means one is in
 * progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuSheetManager : MonoBehaviour
{
//================   public members   ===============
    public TweenAlpha Overlay;
    public float DefaultTransitionTime = 2;
    public TweenAlpha BlackOverlay;
    public SSNotification Notification;
    private MenuSheet _active;
    private MenuSheet _prev;
    private MenuSheet _autoactivate;
    private TweenAlpha _activeOverlay;
    private EventDelegate _fadeInEventDelegate;
    private EventDelegate _fadeOutEventDelegate;
//================   properties   ===============
    public MenuSheet ActiveSheet
    {
        get
        {
            return _active;
        }
    }

//================   public methods   ===============
    void Start()
    {
        Overlay.gameObject.SetActive(true);
        BlackOverlay.gameObject.SetActive(true);
        // The black overlay starts at value 1 and is the active overlay, so the first activation
        // goes through it.
        BlackOverlay.value = 1;

        _activeOverlay = BlackOverlay;

        // Each delegate is created once so the same instance can later be removed from onFinished.
        _fadeInEventDelegate = new EventDelegate(OnFadeInCompleted);
        _fadeOutEventDelegate = new EventDelegate(OnFadeOutCompleted);
    }

    void Update()
    {
    }

    private void OnFadeOutCompleted()
    {
        if(_prev)
            _prev.DeactivateSheet();
        if(_active)
        {
            _active.ActivateSheet();
            _active.OnFadeInStarted();
        }

        // Swapping the delegate turns the same overlay's finish event from fade-out handling to
        // fade-in handling.
        _activeOverlay.RemoveOnFinished(_fadeOutEventDelegate);
        _activeOverlay.SetOnFinished(_fadeInEventDelegate);

        StartCoroutine(StartFadeIn());
    }

    private IEnumerator StartFadeIn()
    {
        // The fade-in starts at the end of the current frame instead of immediately.
        yield return new WaitForEndOfFrame();
        _activeOverlay.PlayForward();
    }

    private void OnFadeInCompleted()
    {
        // The black overlay is switched off after a black transition finishes.
        if(_activeOverlay == BlackOverlay)
            BlackOverlay.gameObject.SetActive(false);

        _activeOverlay.RemoveOnFinished(_fadeInEventDelegate);
        if(_active)
        {
            _active.OnFadeInCompleted();
            // A queued sheet is retried here and cleared only if it was accepted.
            if(_autoactivate != null && ActivateSheet(_autoactivate))
                _autoactivate = null;
        }
    }

    /// <summary>
    /// Returns true when the sheet is already active or a transition has started, and false while
    /// another is running. The time is split between fade-out and fade-in: 3 seconds gives 1.5
    /// each, and 0 uses DefaultTransitionTime 2, giving 1 each.
    /// </summary>
    public bool ActivateSheet(MenuSheet sheet, bool blackTransition = false, float transitionTime = 0)
    {
        if(_active == sheet)
            return true;

        if(_activeOverlay.onFinished.Count > 0)
            return false;

        if(blackTransition)
        {
            BlackOverlay.gameObject.SetActive(true);
            _activeOverlay = BlackOverlay;
        }
        else
            _activeOverlay = Overlay;

        if(transitionTime <= 0)
            _activeOverlay.duration = DefaultTransitionTime/2;
        else
            _activeOverlay.duration = transitionTime/2;

        _prev = _active;
        _active = sheet;

        if(_prev)
        {
            _activeOverlay.SetOnFinished(_fadeOutEventDelegate);

            _prev.OnFadeOutStarted();
            _activeOverlay.tweenFactor = 1;
            _activeOverlay.PlayReverse();
        }
        else
        {
            sheet.ActivateSheet();
            sheet.OnFadeInStarted();

            _activeOverlay.SetOnFinished(_fadeInEventDelegate);

            _activeOverlay.value = 1;
            _activeOverlay.PlayForward();
        }
        return true;
    }

    /// <summary>
    /// Only one sheet can be queued; a later call while busy replaces it.
    /// </summary>
    public void AutoActivateSheet(MenuSheet sheet)
    {
        if(!ActivateSheet(sheet))
            _autoactivate = sheet;
    }
}
