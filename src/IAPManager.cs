/*
 * Sets up the store through Unity IAP and handles what the store reports. Initialize registers six
 * consumable products and starts Unity IAP, which later calls OnInitialized with the controller.
 * Until then Ready is false, and every call that uses the controller except GetProduct needs it.
 * ProcessPurchase grants only purchases whose receipts pass validation, and leaves them pending
 * until CompletePurchase confirms them.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : IStoreListener
{
    private IStoreController _controller;
    private IExtensionProvider _extensions;
    private ConfigurationBuilder _confbuilder;
    private LocalPlayer _local;

    /// <summary>
    /// Single shared instance, created on first access through Instance. Initialize must still be
    /// called on it with the local player.
    /// </summary>
    private static IAPManager _instance;

    public IAPManager()
    {
    }

    public void Initialize(LocalPlayer lp)
    {
        _local = lp;

        _confbuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        
        _confbuilder.Configure<IGooglePlayConfiguration>().SetPublicKey(Globals.GooglePlayKey);
        
        _confbuilder.AddProduct("com.jallerel.eas.12k", ProductType.Consumable);
        _confbuilder.AddProduct("com.jallerel.eas.30k", ProductType.Consumable);
        _confbuilder.AddProduct("com.jallerel.eas.100k", ProductType.Consumable);

        _confbuilder.AddProduct("com.jallerel.eas.b1",ProductType.Consumable);
        _confbuilder.AddProduct("com.jallerel.eas.b7",ProductType.Consumable);
        _confbuilder.AddProduct("com.jallerel.eas.b30",ProductType.Consumable);

        // Initialization is asynchronous; the outcome arrives through OnInitialized or
        // OnInitializeFailed on this object.
        UnityPurchasing.Initialize(this, _confbuilder);
  
    }
    public static IAPManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IAPManager();
            }
            return _instance;
        }
    }

    public bool Ready
    {
        get { return _controller != null; }
    }

    public Product GetProduct(string id)
    {
        if (_controller == null)
            return null;

        return _controller.products.WithID(id);
    }

    public Product[] AllProducts
    {
        get
        {
            return _controller.products.all;
        }
    }
    public void InitiatePurchase(Product p)
    {
        _controller.InitiatePurchase(p);
    }

    public void InitiatePurchase(string id)
    {
        _controller.InitiatePurchase(id);
    }

    public void CompletePurchase(Product p)
    {
        _controller.ConfirmPendingPurchase(p);
    }

    public void Restore()
    {
        // Restore goes through the Apple store extension and ignores the result.
        _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(
            (result) =>
            {
            });

    }
    #region IStoreListener
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
        _extensions = extensions;

        Globals.BillerReady = true;
        foreach (Product p in _controller.products.all)
        {
            Debug.Log(p.definition.id + " " + p.metadata.localizedTitle + " " + p.metadata.localizedPriceString);
        }

    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {

        Debug.Log("IAP InitializeFailed " + error.ToString());
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // A valid purchase is credited to the local player and returned as Pending, so the store
        // keeps the transaction open until CompletePurchase confirms it. An invalid one returns
        // Complete, which closes the transaction without crediting anything.
        if (ValidatePurchase(e) == true)
        {
            _local.AddPurchase(e.purchasedProduct);

            return PurchaseProcessingResult.Pending;
        }
        else
            return PurchaseProcessingResult.Complete;
    }

    private bool ValidatePurchase(PurchaseEventArgs e)
    {
        bool valid = true;

        // The validator checks receipts against the store tangle data and this app's identifier.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

   
        // On Apple stores, receipts contain multiple products.
        // On Google Play, receipts contain a single product.
        // By inspecting receipt's productID values, you can determine whether the purchase was intended.
 
        try
        {
            // On Google Play, result has one receipt.
            // On Apple stores, result has all unfinished consumable and non-consumable transactions.
            IPurchaseReceipt[] result = validator.Validate(e.purchasedProduct.receipt);
            Debug.Log("Receipt is valid. Contents:");

            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            // Only IAPSecurityException marks a receipt invalid; any other exception thrown by
            // Validate propagates out of this method and ProcessPurchase.
            valid = false;
        }
      
        return valid;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    { }
}
#endregion
