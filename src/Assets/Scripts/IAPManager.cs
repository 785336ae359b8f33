/*
 * Initialize registers one non-consumable and one consumable product and hands this listener to
 * Unity IAP, which answers through OnInitialized or OnInitializeFailed. Callers should set the
 * three action fields before calling Initialize. On success, controller is set and the full
 * product list goes to onProductsRetrieved. Restoring needs the extension provider from a
 * successful initialization and goes through the Apple extension.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Unity IAP wrapper for the premium shop: retrieves the products, purchases them and restores past purchases.
/// </summary>
public class IAPManager : IStoreListener
{
    private static readonly string[] NonConsumables = { "com.oblarel.triangle.noads" };
    private static readonly string[] Consumables = { "com.oblarel.triangle.crystal_pack.01" };

    public Action<Product[]> onProductsRetrieved;
    public Action<bool> onTransactionsRestored;
    public Action<PurchaseProcessingResult> onPurchaseCompleted;

    private IExtensionProvider _extensions;

    public IStoreController controller { get; private set; }

    public void Initialize()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in NonConsumables)
            builder.AddProduct(id, ProductType.NonConsumable);
        foreach (string id in Consumables)
            builder.AddProduct(id, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    public void RestorePurchases()
    {
        // Before initialization succeeds there is no provider, so the restore reports false at
        // once.
        if (_extensions == null)
        {
            if (onTransactionsRestored != null)
                onTransactionsRestored(false);
            return;
        }
        _extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
        {
            Debug.LogFormat("[IAPManager] Restore purchases: {0}", result);
            if (onTransactionsRestored != null)
                onTransactionsRestored(result);
        });
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        _extensions = extensions;
        if (onProductsRetrieved != null)
            onProductsRetrieved(controller.products.all);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarningFormat("[IAPManager] Initialization failed: {0}", error);
    }

    /// <summary>
    /// Every purchase is reported as Complete whatever the product, which tells Unity IAP the
    /// transaction is finished; subscribers get only that result, not the product.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (onPurchaseCompleted != null)
            onPurchaseCompleted(PurchaseProcessingResult.Complete);
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// A failure is only logged; none of the callbacks fire.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.LogWarningFormat("[IAPManager] Purchase of {0} failed: {1}", product.definition.id, reason);
    }
}
