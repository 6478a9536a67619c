using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gem purchase screen: which purchase the screen was opened for, the items UnityIAP lists (a row each with the
/// store's price) and the results of the last purchase, told to the player once the store has answered.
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

    public Text headerText;
    public GameObject itemContent;
    // A row: a Button with "Title" and "Price" Texts.
    public GameObject itemPrefab;

    void OnEnable()
    {
        // The store is set up on the first opening, with the products storeitem/get listed.
        if (!NBPTMainSystem.isIAPInitialize)
        {
            NBPTMainSystem.unityIAP.Initialize();
        }
        SystemTextManager.SystemLanguage header = type == Type.Affection ? SystemTextManager.systemTextJson.etc.buyGemsToEarnTheAffection : SystemTextManager.systemTextJson.etc.LetsPurchaseGems;
        headerText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(header);

        foreach (GameObject row in GetAllChildren.GetAll(itemContent))
        {
            Destroy(row);
        }
        foreach (PurchaseItemData item in purchaseItems)
        {
            GameObject row = Instantiate(itemPrefab, itemContent.transform);
            row.transform.Find("Title").GetComponent<Text>().text = item.title;
            row.transform.Find("Price").GetComponent<Text>().text = item.price;
            row.GetComponent<Button>().onClick.AddListener(() => Purchase(item.productID));
        }
    }

    public void Purchase(string productID)
    {
        StartCoroutine(PurchaseCoroutine(productID));
    }

    IEnumerator PurchaseCoroutine(string productID)
    {
        isPurchaseFailed = false;
        isProcessPurchase = false;
        // UnityIAP shows the NOTIFY while the store works; an error before the store answers it reports itself.
        yield return NBPTMainSystem.unityIAP.Purchase(productID);
        while (FileManager.myDialog.GetShowDialog() && !isPurchaseFailed && !isProcessPurchase)
        {
            yield return null;
        }
        if (!isPurchaseFailed && !isProcessPurchase)
        {
            yield break;
        }
        yield return FileManager.myDialog.HideDialogNOTIFY();
        SystemTextManager.SystemLanguage result = isProcessPurchase ? SystemTextManager.systemTextJson.etc.purchaseIsCompletedTheItemHasArrivedAtTheMailBox : SystemTextManager.systemTextJson.etc.errorOrCanceled;
        yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(result));
    }
}
