using UnityEngine;

/// <summary>
/// Gem purchase screen state: which purchase the screen was opened for, the items UnityIAP lists
/// and the results of the last purchase.
/// </summary>
public class PurchaseManager : MonoBehaviour
{
    public enum Type
    {
        Normal,
        Affection,
    }

    public static Type type = Type.Normal;

    public class PurchaseItemData
    {
        public bool best;
        public string icon;
        public string title;
        public string subTitle;
        public string itemID;
        public string productID;
        public string price;
        public int value;
    }

    public static PurchaseItemData[] purchaseItems;

    public static bool isPurchaseFailed;
    public static bool isProcessPurchase;
}
