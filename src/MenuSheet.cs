/*
 * Base class for a menu screen: it shows or hides its Objs, holds the shared references given by
 * Initialize, and moves to linked next or previous sheets with optional camera path animations.
 * MenuSheetManager calls the activate, deactivate and fade hooks. _sheetVisible is true only from
 * fade-in completion until deactivation, and subclasses use it to ignore UI events raised while
 * they set up.
 */
using UnityEngine;

public class MenuSheet : MonoBehaviour
{
//================   public members   ===============
    public GameObject[] Objs;
    public MenuSheet NextSheet;
    public MenuSheet PrevSheet;
    public CameraPathAnimator NextAnim;
    public bool ReverseNextAnim;
    public CameraPathAnimator PrevAnim;
    public bool ReversePrevAnim;
//==================   members   ====================
    protected MenuSheetManager _manager;
    protected LocalPlayer _local;
    protected APIManager _api;
    protected bool _sheetVisible = false;
    protected GameDataProperties _data;

//================   public methods   ===============
    protected virtual void Awake()
    {
        // The parent manager is a fallback until Initialize replaces it; deactivating here makes
        // every sheet start hidden.
        _manager = GetComponentInParent<MenuSheetManager>();
        DeactivateSheet();
    }
    protected virtual void Start ()
    {
    }
    
    protected virtual void Update ()
    {
    }
    public virtual void Initialize(MenuSheetManager mgr, APIManager api, LocalPlayer local, GameDataProperties gd)
    {
        _manager = mgr;
        _api = api;
        _local = local;
        _data = gd;
    }
    public virtual void ActivateSheet()
    {
        foreach(GameObject o in Objs)
            o.SetActive(true);
    }
    public virtual void DeactivateSheet()
    {
        foreach(GameObject o in Objs)
            o.SetActive(false);
        _sheetVisible = false;
    }
    
    public virtual void OnFadeInCompleted()
    {
        _sheetVisible = true;
    }
    public virtual void OnFadeInStarted()
    {
    }
    public virtual void OnFadeOutStarted()
    {
    }
    public virtual void OnNextButton()
    {
        if(NextSheet)
        {
            // The fade length matches the camera animation, or uses the manager default when there
            // is none; the animation plays only if the manager accepted the change, which it
            // refuses while another fade runs.
            if(_manager.ActivateSheet(NextSheet, false, NextAnim != null ? NextAnim.animationDuration : 0))
            {
                if(NextAnim)
                {
                    if(ReverseNextAnim)
                        NextAnim.PlayReverse();
                    else
                        NextAnim.PlayForward();
                }
            }
        }
    }
    public virtual void OnPrevButton()
    {
        if(PrevSheet)
        {
            // Same rule as OnNextButton, using the previous sheet's animation and direction.
            if(_manager.ActivateSheet(PrevSheet, false, PrevAnim != null ? PrevAnim.animationDuration : 0))
            {
                if(PrevAnim)
                {
                    if(ReversePrevAnim)
                        PrevAnim.PlayReverse();
                    else
                        PrevAnim.PlayForward();
                }
            }
        }
    }
    protected virtual void OnDestroy()
    {
    }
}
