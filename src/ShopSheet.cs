/*
 * Lists every store product in a centred grid and lets the player buy one or restore purchases.
 * Children of IAPParent are matched to products by name equal to the product id. The matching
 * child is shown while its product is centred, and an IAPData component on it links the product to
 * vehicles and items for ownership checks. Awake builds that map, OnFadeInStarted builds the grid,
 * Update centres on DefaultItem, and OnCenterFinished refreshes the description, price and buy
 * button.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class ShopSheet : SSMenuSheet
{ 
    public Transform IAPParent;
    public UILabel IAPDescription;
    public UILabel IAPPrice;

    public GameObject MenuItemPrefab;
	public UIGrid Grid;
	public UICenterOnChild CoC;
    public Color CenteredColor;
    public Color DefaultColor;

    public string DefaultItem;

    private bool _init = false;
	private Transform _initialCenterOn;
    private Dictionary<string, GameObject> _iapObjects = new Dictionary<string, GameObject>();

    private Product _current;
	
	protected override void Awake()
	{
		base.Awake();
		CoC.onFinished += OnCenterFinished;

        for(int i = 0; i < IAPParent.childCount; i++)
        {
            Transform t = IAPParent.GetChild(i);
            // Dictionary.Add throws on two children with the same name, so names must be unique.
            _iapObjects.Add(t.name, t.gameObject);
        }
	}

    public override void OnFadeInStarted()
    {
        base.OnFadeInStarted();

        List<Transform> list = Grid.GetChildList();
        foreach(Transform t in list)
        {
            GameObject.DestroyImmediate(t.gameObject);
        }

        Product[] products = IAPManager.Instance.AllProducts;
        foreach(Product p in products)
        {
            GameObject go = NGUITools.AddChild(Grid.gameObject, MenuItemPrefab);
            UILabel lab = go.GetComponentInChildren<UILabel>();
            
            string title = p.metadata.localizedTitle;
            // Cuts the title at the first parenthesis, for example "Gold Pack (App)" shows "Gold
            // Pack "; a title that starts with '(' is kept whole because the index must be above
            // 0.
            int parindex = title.IndexOf('(');
            if(parindex > 0)
            {
                title = title.Substring(0, parindex);
            }
            lab.text = title;
            
            Tag t = go.GetComponent<Tag>();
            t.ObjectValue = p;

            if(p.definition.id == DefaultItem)
            {
                _initialCenterOn = go.transform;
            }
        }

        // The purchase button is always shown on this sheet, unlike the base default.
        BuyIAP.SetActive(true);
        _init = true;
    }
	
	protected override void Update ()
	{
		base.Update ();
		
		// Initialize CoC after UIPanel anchoring is done.
		if(_init)
		{
			_init = false;
			
			UIPanel panel = NGUITools.FindInParents<UIPanel>(Grid.gameObject);
			panel.UpdateAnchors();
			Grid.Reposition();
			CoC.CenterOn(_initialCenterOn);
		}
	}
	
	/// <summary>
	/// Nothing is done if the centred object is not a product item carrying a Tag.
	/// </summary>
	void OnCenterFinished()
	{
		GameObject go = CoC.centeredObject;
		if(go == null) return;
		
		Tag t = go.GetComponent<Tag>();
		if(t == null)  return;
		
		for(int i = 0; i < Grid.transform.childCount; i++)
		{
			Transform childTrans = Grid.transform.GetChild(i);
			UILabel label = childTrans.GetComponentInChildren<UILabel>();
			label.color = DefaultColor;
		}
		
		UILabel lab = go.GetComponentInChildren<UILabel>();
		lab.color = CenteredColor;
		
		Product p = t.ObjectValue as Product;
        // Called before _current changes so the previous product's object can be hidden.
        UpdatePurchasableItem(p);
		_current = p;
	}

    private void UpdatePurchasableItem(Product p)
    {
        if(_current != null && _iapObjects.ContainsKey(_current.definition.id))
        {
            _iapObjects[_current.definition.id].SetActive(false);
        }
        if(_iapObjects.ContainsKey(p.definition.id))
        {
            _iapObjects[p.definition.id].SetActive(true);
        }

        // Consumables never count as owned; other products count as owned if the profile records
        // the purchase or IsOwned finds a linked vehicle or item.
        if(p.definition.type != ProductType.Consumable && (_local.IsIap(p.definition.id) || IsOwned(p.definition.id)))
        {
            IAPDescription.text = "Thanks! You own this item!";
            BuyIAP.GetComponent<UIButton>().isEnabled = false;
            IAPPrice.text = string.Empty;
        }
        else
        {
            BuyIAP.GetComponent<UIButton>().isEnabled = true;
            
            IAPDescription.text = p.metadata.localizedDescription;
            // A product the profile marks as free shows "Free!" instead of the store price.
            if(_local.IsFreeIap(p.definition.id))
            {
                IAPPrice.text = "Free!";
            }
            else
            {
                IAPPrice.text = p.metadata.localizedPriceString;
            }
        }
    }

    /// <summary>
    /// Returns true if any vehicle or item listed on the product's IAPData is already owned; it
    /// returns false when there is no mapped object or no IAPData.
    /// </summary>
    private bool IsOwned(string iapid)
    {
        if(_iapObjects.ContainsKey(iapid))
        {
            IAPData d = _iapObjects[iapid].GetComponent<IAPData>();
            if(d != null)
            {
                if(d.Vehicles != null)
                {
                    foreach(int id in d.Vehicles)
                    {
                        if(_data.GetVehicle(id).Owned)
                        {
                            return true;
                        }
                    }
                }
                if(d.Items != null)
                {
                    foreach(int id in d.Items)
                    {
                         if(_local.IsItem(id))
                         {
                             return true;
                         }
                    }
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// The base hook is empty, so this only refreshes the centred product after a success.
    /// </summary>
    public override void OnBuyIAPCompleted(APIResponse r)
    {
        if(r.IsResponseSuccess())
        {
            UpdatePurchasableItem(_current);
        }
    }

    public void OnRestorePurchases()
    {
        IAPManager.Instance.Restore();
    }

	public void OnPurchase()
	{
        if(_current != null)
        {
            // The notice covers the wait until the store answers.
            _manager.Notification.Add("Please wait...", true);
            IAPManager.Instance.InitiatePurchase(_current);
        }
	}

    public override void DeactivateSheet()
    {
        base.DeactivateSheet();

        // Hides the centred product's object so it does not stay visible after leaving the sheet.
        if(_current != null && _iapObjects.ContainsKey(_current.definition.id))
        {
            _iapObjects[_current.definition.id].SetActive(false);
        }
    }
}
