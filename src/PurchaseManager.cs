using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Single store listener over Unity IAP. The first instance initializes the store in Awake and
/// lives across scenes; any later copy destroys itself. Purchase results reach the screens through
/// the static events.
/// </summary>
public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public static PurchaseManager Instance;

    public delegate void PurchaseHandler(PurchaseEventArgs args);
    public delegate void PurchaseFailHandler(Product product, PurchaseFailureReason failureReason);

    /// <summary>
    /// A crystal pack was paid for; Shop credits the number in its description.
    /// </summary>
    public static event PurchaseHandler OnPurchaseConsumable;

    /// <summary>
    /// remove_ads was paid for; PlayerController turns premium on.
    /// </summary>
    public static event PurchaseHandler OnPurchaseNonConsumable;

    public static event PurchaseFailHandler PurchaseFailed;

    /// <summary>
    /// A purchase came back without a receipt.
    /// </summary>
    public static event PurchaseHandler OnPurchaseSecurityException;

    private static readonly string[] consumableProducts = { "crystal_pack_00", "crystal_pack_1", "crystal_pack_2", "crystal_pack_3" };
    private static readonly string[] nonConsumableProducts = { "remove_ads" };

    private IStoreController storeController;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // Only the first manager talks to the store.
            Destroy(gameObject);
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in consumableProducts)
            builder.AddProduct(id, ProductType.Consumable);
        foreach (string id in nonConsumableProducts)
            builder.AddProduct(id, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    public Product GetProduct(string productId)
    {
        return storeController.products.WithID(productId);
    }

    /// <summary>
    /// The store answers through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void BuyProductID(string productId)
    {
        Debug.Log("Purchasing product " + productId);
        storeController.InitiatePurchase(GetProduct(productId));
    }

    public string getProductName(string productId)
    {
        return GetProduct(productId).metadata.localizedTitle;
    }

    public string getProductCost(string productId)
    {
        return GetProduct(productId).metadata.localizedPriceString;
    }

    /// <summary>
    /// True only for a non-consumable that has been bought: consumables can always be bought again.
    /// </summary>
    public bool CheckBuyState(string productId)
    {
        Product product = GetProduct(productId);
        return product.definition.type == ProductType.NonConsumable && product.hasReceipt;
    }

    #region IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("PurchaseManager: store initialized");
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("PurchaseManager: store initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Product product = args.purchasedProduct;

        // A purchase must come with its receipt.
        if (!product.hasReceipt)
        {
            Debug.Log("ProcessPurchase: " + product.definition.id + " has no receipt");
            if (OnPurchaseSecurityException != null)
                OnPurchaseSecurityException(args);
        }
        else if (product.definition.type == ProductType.Consumable)
        {
            Debug.Log("ProcessPurchase: PASS. Consumable " + product.definition.id);
            if (OnPurchaseConsumable != null)
                OnPurchaseConsumable(args);
        }
        else
        {
            Debug.Log("ProcessPurchase: PASS. NonConsumable " + product.definition.id);
            if (OnPurchaseNonConsumable != null)
                OnPurchaseNonConsumable(args);
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed: " + product.definition.id + ", reason " + failureReason);
        if (PurchaseFailed != null)
            PurchaseFailed(product, failureReason);
    }

    #endregion
}
