using System;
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
    /// A purchase came back that does not check out: a product this store did not offer, or one
    /// without a receipt.
    /// </summary>
    public static event PurchaseHandler OnPurchaseSecurityException;

    private static readonly string[] consumableProducts = { "crystal_pack_00", "crystal_pack_1", "crystal_pack_2", "crystal_pack_3" };
    private static readonly string[] nonConsumableProducts = { "remove_ads" };

    private IStoreController storeController;
    private IExtensionProvider storeExtensionProvider;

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

        InitializePurchasing();
    }

    private void InitializePurchasing()
    {
        if (IsInitialized())
            return;

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in consumableProducts)
            builder.AddProduct(id, ProductType.Consumable);
        foreach (string id in nonConsumableProducts)
            builder.AddProduct(id, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    /// <summary>
    /// The store's product, or null while the store is not initialized or has no such product.
    /// </summary>
    public Product GetProduct(string productId)
    {
        if (!IsInitialized())
        {
            Debug.Log("GetProduct " + productId + ": store not initialized");
            return null;
        }
        return storeController.products.WithID(productId);
    }

    public void BuyProductID(string productId)
    {
        if (!IsInitialized())
        {
            Debug.Log("BuyProductID " + productId + " FAIL. Store not initialized.");
            return;
        }

        Product product = storeController.products.WithID(productId);
        if (product == null)
        {
            Debug.Log("BuyProductID " + productId + " FAIL. Product not found.");
            return;
        }

        // An unavailable product is reported by the store through OnPurchaseFailed.
        Debug.Log("Purchasing product " + product.definition.id);
        storeController.InitiatePurchase(product);
    }

    public string getProductName(string productId)
    {
        Product product = GetProduct(productId);
        return product != null ? product.metadata.localizedTitle : string.Empty;
    }

    public string getProductCost(string productId)
    {
        Product product = GetProduct(productId);
        return product != null ? product.metadata.localizedPriceString : string.Empty;
    }

    /// <summary>
    /// True only for a non-consumable that has been bought: consumables can always be bought again.
    /// </summary>
    public bool CheckBuyState(string productId)
    {
        Product product = GetProduct(productId);
        return product != null && product.definition.type == ProductType.NonConsumable && product.hasReceipt;
    }

    #region IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("PurchaseManager: store initialized");
        storeController = controller;
        storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("PurchaseManager: store initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Product product = args.purchasedProduct;
        string id = product != null ? product.definition.id : null;

        // The purchase must be of the product this store offered, and carry its receipt.
        if (product == null || !IsInitialized() || storeController.products.WithID(id) != product || !product.hasReceipt)
        {
            Debug.Log("ProcessPurchase: purchase of " + id + " failed the check");
            if (OnPurchaseSecurityException != null)
                OnPurchaseSecurityException(args);
            return PurchaseProcessingResult.Complete;
        }

        if (Array.IndexOf(consumableProducts, id) >= 0)
        {
            Debug.Log("ProcessPurchase: PASS. Consumable " + id);
            if (OnPurchaseConsumable != null)
                OnPurchaseConsumable(args);
        }
        else if (Array.IndexOf(nonConsumableProducts, id) >= 0)
        {
            Debug.Log("ProcessPurchase: PASS. NonConsumable " + id);
            if (OnPurchaseNonConsumable != null)
                OnPurchaseNonConsumable(args);
        }
        else
        {
            Debug.Log("ProcessPurchase: FAIL. Unrecognized product " + id);
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed: " + (product != null ? product.definition.id : "null") + ", reason " + failureReason);
        if (PurchaseFailed != null)
            PurchaseFailed(product, failureReason);
    }

    #endregion
}
