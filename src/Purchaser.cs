using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Store wrapper: registers the consumable products with Unity IAP and holds the purchases the
/// store delivers as pending until the game confirms them.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    private static Purchaser mInstance;

    public class PurchaseProduct
    {
        public string UnityProductId;
        public string ItemId;
        public string ImageFile;
        public bool IsSale;
        public int purchaseLimit;
        public int order;
    }

    /// <summary>
    /// Products registered by the next Initialize.
    /// </summary>
    public PurchaseProduct[] ConsumableProducts;

    private IStoreController controller;
    private List<Product> pendingProducts = new List<Product>();

    public static Purchaser Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject gameObject = new GameObject();
                gameObject.name = "Purchaser";
                mInstance = gameObject.AddComponent<Purchaser>();
                DontDestroyOnLoad(gameObject);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

    /// <summary>
    /// Sets the store up again with the current ConsumableProducts; IsInitialized stays false
    /// until the store answers.
    /// </summary>
    public void Initialize()
    {
        controller = null;
        pendingProducts.Clear();
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        if (ConsumableProducts != null)
        {
            for (int i = 0; i < ConsumableProducts.Length; i++)
            {
                builder.AddProduct(ConsumableProducts[i].UnityProductId, ProductType.Consumable);
            }
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        return controller != null;
    }

    public Product[] GetPendingProducts()
    {
        return pendingProducts.ToArray();
    }

    /// <summary>
    /// Finishes a pending purchase; false while the store is not ready, so the caller retries.
    /// </summary>
    public bool ConfirmPendingPurchase(Product product)
    {
        if (controller == null)
        {
            return false;
        }
        controller.ConfirmPendingPurchase(product);
        pendingProducts.Remove(product);
        return true;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Purchaser OnInitializeFailed : " + error);
    }

    /// <summary>
    /// Every delivered purchase stays pending until ConfirmPendingPurchase.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        pendingProducts.Add(e.purchasedProduct);
        return PurchaseProcessingResult.Pending;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchaser OnPurchaseFailed : " + reason);
    }
}
