/*
 * Wraps Unity IAP as a lazily created singleton that persists across scenes. Initialize registers
 * one consumable product per NBPTMainSystem.purchaseProducts entry and fills
 * PurchaseManager.purchaseItems at the same indices, then starts UnityPurchasing with this object
 * as the listener. The IStoreListener callbacks report back through static flags, and
 * OnInitialized also copies localized prices. Purchase needs Controller, which is set only in
 * OnInitialized.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class UnityIAP : MonoBehaviour, IStoreListener
{
	private static UnityIAP mInstance;

	/// <summary>
	/// 購入検査用
	/// </summary>
	public IStoreController Controller { get; set; }
	public IExtensionProvider Extensions { get; set; }

	/// <summary>
	/// シングルトンインスタンスを取得
	/// </summary>
	public static UnityIAP Instance
	{
		get
		{
			// The first access creates a GameObject with this component and marks it
			// DontDestroyOnLoad, so later accesses return the same instance after scene loads.
			if (mInstance == null)
			{
				GameObject gameObject = new GameObject();
				gameObject.name = "UnityIAP";
				mInstance = gameObject.AddComponent<UnityIAP >();
				DontDestroyOnLoad(gameObject);
			}

			Assert.NonNull(mInstance);
			return mInstance;
		}
	}

	// Start is called before the first frame update
	void Start()
    {
		
	}

    // Update is called once per frame
    void Update()
    {
        
    }

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		var standard = StandardPurchasingModule.Instance();
		// StandardUser makes the fake store used in the editor show a simple buy-or-cancel prompt.
		standard.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
		var builder = ConfigurationBuilder.Instance(standard);
		
		PurchaseManager.purchaseItems = new PurchaseManager.PurchaseItemData[NBPTMainSystem.purchaseProducts.Length];

		for(int i=0;i< NBPTMainSystem.purchaseProducts.Length;i++)
		{
			PurchaseManager.purchaseItems[i] = new PurchaseManager.PurchaseItemData();

			// The entry at index 4 is flagged as the best choice and gets an icon name with an
			// underscore, unlike the others.
			if(i == 4)//ベストチョイス
			{
				PurchaseManager.purchaseItems[i].best = true;
				PurchaseManager.purchaseItems[i].icon = "icon_replenish" + (i + 1).ToString();
			}
			else
			{
				PurchaseManager.purchaseItems[i].best = false;
				PurchaseManager.purchaseItems[i].icon = "iconreplenish" + (i + 1).ToString();
			}

			// Item i grants i + 1 diamonds; for example, index 2 gets value 3, title with 3 and
			// item ID test_diamond3.
			PurchaseManager.purchaseItems[i].value = i + 1;//購入する分のダイヤを格納
			PurchaseManager.purchaseItems[i].title = "ダイヤ" + (i + 1).ToString() + "個";//購入する分のダイヤの名前を格納
			PurchaseManager.purchaseItems[i].subTitle = string.Empty;
			PurchaseManager.purchaseItems[i].itemID = "test_diamond" + (i + 1).ToString();
			PurchaseManager.purchaseItems[i].productID = NBPTMainSystem.purchaseProducts[i].UnityProductId;//productID(App、Google)
			builder.AddProduct(PurchaseManager.purchaseItems[i].productID, ProductType.Consumable);//消費型として登録
		}
		
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// 購入
	/// </summary>
	public IEnumerator Purchase(string productID)
	{
		yield return FileManager.myDialog.ShowDialogNOTIFY("通信中です");

		var isError = false;

		try
		{
			// Before OnInitialized, Controller is null, and the resulting exception is caught
			// below and turned into the error dialog.
			Product product = Controller.products.WithID(productID);
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

				// This only starts the purchase; the outcome arrives later through ProcessPurchase
				// or OnPurchaseFailed.
				Controller.InitiatePurchase(product);
			}
			else
			{
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				isError = true;
			}
		}
		catch (Exception e)
		{
			Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
			isError = true;
		}

		// On error, the notify dialog is closed before the OK dialog is shown.
		if(isError)
		{
			yield return FileManager.myDialog.HideDialogNOTIFY();
			yield return FileManager.myDialog.ShowDialogOK("エラーです");
			yield break;
		}
		

	}

	// Called when Unity IAP is ready to make purchases.
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("成功");//成功

		//購入検査用
		Controller = controller;
		Extensions = extensions;

		//商品価格を取得
		for(int i = 0; i < controller.products.all.Length; i++)
		{
			PurchaseManager.purchaseItems[i].price = controller.products.all[i].metadata.localizedPriceString;
			Debug.Log("localizedPriceString = " + controller.products.all[i].metadata.localizedPriceString);
		}

		NBPTMainSystem.isIAPInitialize = true;
	}

	// Unity IAPが繋がらなかったとき。
	public void OnInitializeFailed (InitializationFailureReason error)
	{
		Debug.Log("失敗");
		NBPTMainSystem.isIAPInitializeFailed = true;
	}

	// 購入に失敗したとき
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		Debug.Log("購入失敗");
		// The product and the failure reason are not kept; only isPurchaseFailed is raised.
		PurchaseManager.isPurchaseFailed = true;

	}

	// 購入が処理されたとき
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		Debug.Log("購入成功");
		// No diamonds are granted in this callback; it only raises isProcessPurchase.
		PurchaseManager.isProcessPurchase = true;

		return PurchaseProcessingResult.Complete;//通常はこれだけで良いが、Pendingの場合後でCompleteにしたりで、他の箇所に実装しないといけなくなる
	}
}
