/*
 * Base for the store-related menu sheets. It keeps the funds label current, offers funds through
 * store purchases or rewarded ads, and opens the shop. It also handles back/next transitions,
 * either with an animation or with a timed switch. ReturnSheet and SnapCamera are set by the sheet
 * that opens this one, and are read when it is activated or left.
 */
using UnityEngine;
using System.Collections.Generic;

public class SSMenuSheet : MenuSheet
{ 
    public ShopSheet Shop;
    public UILabel Funds;
    public AddFundsUI AddFunds;
    public GameObject BuyIAP;
    public GameObject Locked;

    private SSMenuSheet _returnSheet;
    private bool _snapcamera = false;
    private Vector3 _campos;
    private Quaternion _camrot;

    public float TransitionTime = 2f;

    public SSMenuSheet ReturnSheet
    {
        get { return _returnSheet; }
        set { _returnSheet = value; }
    }

    public bool SnapCamera
    {
        set { _snapcamera = value; }
        get { return _snapcamera; }
    }
	
	public override void ActivateSheet ()
	{
        base.ActivateSheet();

        // Funds are not updated yet on the first launch.
        if(!WelcomeSheet.gbFirstTime)
        {
            UpdateFunds();
        }
        // Snapping puts the camera back where it was when another sheet was opened: it seeks the
        // previous animation to its current time, or else restores the saved transform.
        if(_snapcamera)
        {
            _snapcamera = false;
            if(PrevAnim != null) 
            {
                PrevAnim.Seek(PrevAnim.animationTime);
            }
            else
            {
                RestoreCamera();
            }
        }

        // The locked and store-purchase widgets start hidden; subclasses show them for the
        // selected item.
        if(Locked)
        {
            Locked.SetActive(false);
        }
        if(BuyIAP)
        {
            BuyIAP.SetActive(false);
        }
	}

    public virtual void UpdateFunds()
    {
        if(Funds == null)
        {
            return;
        }
        
        Funds.text = "$" + _local.Funds.ToString();

        TweenScale fund = Funds.GetComponent<TweenScale>();
        if(fund)
        {
            fund.ResetToBeginning();
            fund.PlayForward();
        }
    }

    public void OnAddFundsBtn()
    {
        // A booster doubles the ad reward, for example 50 becomes 100.
        int adValue = APIManager.Instance.Booster ? _local.AdValue*2 : _local.AdValue;
        AddFunds.Show(adValue, _local.Ads.IsRewardedVideoReady(), OnFundsIapCallback, OnFundsAdCallback, null);
    }

    private void OnFundsIapCallback(object args)
    {
        string id = args as string;
        if(!string.IsNullOrEmpty(id))
        {
            DoBuyIAP(id);
        }
    }

    private void OnFundsAdCallback()
    {
        // The server request is sent only from the rewarded-video callback.
        _local.Ads.ShowRewardedVideo(()=>{ DoBuyAd(); });
    }

    private void DoBuyAd()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("id", _local.ActiveProfile.ID);
        dict.Add("token", _local.Token);
        _api.SendRequest("/ad/", dict, OnBuyAdCompleted);
    }

    void OnBuyAdCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess())
        {
            int serverFunds = SSTools.GetDictInt("funds", r.Dict);
            // The difference is taken before the local funds are overwritten, for example 1200
            // from the server against 1000 locally shows "200 added!".
            _manager.Notification.Add((serverFunds-_local.Funds).ToString() + " added!", true);
            _local.Funds = SSTools.GetDictInt("funds", r.Dict);
            // Each successful ad request returns a new token that must be stored for the next one.
            _local.Token = SSTools.GetDictString("token", r.Dict);
            UpdateFunds();
        }
        else if(r.Error == "errToken")
        {
            _manager.Notification.Add("Transaction failed! Please restart the game!", true);
        }
        else
        {
            _manager.Notification.Add(r.Error, true);
        }
    }

    protected void DoBuyIAP(string id)
    {
        // Null or empty product ids are ignored.
        if(string.IsNullOrEmpty(id))
        {
            return;
        }
        IAPManager.Instance.InitiatePurchase(id);
    }

    void SaveCamera()
    {
        _campos = Camera.main.transform.position;
        _camrot = Camera.main.transform.rotation;
    }

    void RestoreCamera()
    {
        Camera.main.transform.position = _campos;
        Camera.main.transform.rotation = _camrot;
    }

    public void OnOpenShop()
    {
        // The camera is saved only without a previous animation, because with one the snap seeks
        // that animation instead.
        if(PrevAnim == null)
        {
            SaveCamera();
        }

        Shop.SnapCamera = true;
        // Makes the shop's back button return here with the camera snapped.
        Shop.ReturnSheet = this;
        Shop.DefaultItem = GetActiveIAPItem();
        _manager.ActivateSheet(Shop);
    }

    public override void OnPrevButton()
    {
        // A return sheet takes precedence and is cleared after use, so later back presses follow
        // PrevSheet.
        if(ReturnSheet != null)
        {
            ReturnSheet.SnapCamera = true;
            _manager.ActivateSheet(ReturnSheet);
            ReturnSheet = null;
        }
        else if(PrevAnim != null) 
        {
            // The animation plays only if the manager accepted the switch.
            if(_manager.ActivateSheet(PrevSheet, false, PrevAnim.animationDuration))
            {
                if(ReversePrevAnim)
                {
                    PrevAnim.PlayReverse();
                }
                else
                {
                    PrevAnim.PlayForward();
                }
            }
        }
        else
        {
            _manager.ActivateSheet(PrevSheet, false, TransitionTime);
        }
    }
    
    public override void OnNextButton()
    {
        if(NextAnim != null) 
        {
            if(_manager.ActivateSheet(NextSheet, false, NextAnim.animationDuration))
            {
                if(ReverseNextAnim)
                {
                    NextAnim.PlayReverse();
                }
                else
                {
                    NextAnim.PlayForward();
                }
            }
        }
        else
        {
            _manager.ActivateSheet(NextSheet, false, TransitionTime);
        }
    }

    /// <summary>
    /// Fallback product the shop centres on when a subclass has no item-specific product.
    /// </summary>
    protected virtual string GetActiveIAPItem()
    {
        return "com.jallerel.eas.30k";
    }

    /// <summary>
    /// Empty hook; subclasses refresh their purchase widgets here.
    /// </summary>
    public virtual void OnBuyIAPCompleted(APIResponse r)
    {
    }
}
