/*
 * Controls the shared header. On each scene load it shows or hides the static headerObj using the
 * common scene rules, and every frame it toggles the sale icon from NBPTMainSystem.isIAPSale. It
 * also opens the gem purchase screen on request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HeaderManager : MonoBehaviour
{
    public static GameObject headerObj;

    public GameObject IAPSaleIcon;

    public GameObject PurchaseGemsPrefab;
    GameObject PurchaseGems;

    void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
    {
        CheckHeader(scene);
    }

    void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
       //IAPセールが始まっていたら、表示を出す。
        if (NBPTMainSystem.isIAPSale)
        {
            IAPSaleIcon.SetActive(true);
        }
        else
        {
            IAPSaleIcon.SetActive(false);
        }
    }

    /// <summary>
    /// PurchaseGemsを表示する
    /// </summary>
    public void ShowPurchaseGems()
    {
        // Purchase and replenish modes are both reset to Normal before the screen opens.
        PurchaseManager.type = PurchaseManager.Type.Normal;
        ReplenishManager.type = ReplenishManager.Type.Normal;

        // The prefab is instantiated once, at the origin with its own rotation, and reused after
        // that; with no prefab and no instance, nothing opens.
        if (PurchaseGems == null && PurchaseGemsPrefab != null)
        {
            PurchaseGems = Instantiate(PurchaseGemsPrefab, new Vector3(0, 0, 0), PurchaseGemsPrefab.transform.rotation);
            PurchaseGems.name = "PurchaseGems";

            PurchaseGems.SetActive(true);
        }
        else if (PurchaseGems != null)
        {
            PurchaseGems.SetActive(true);
        }
    }

    void CheckHeader(Scene scene)
    {
        // While headerObj is null, scene loads leave the header untouched.
        if (headerObj != null)
        {
            headerObj.SetActive(HeaderHooterCommonScript.CheckHeaderFooter(scene, HeaderHooterCommonScript.Type.Header));
        }
    }

    IEnumerator CheckHeaderCoroutine(Scene scene)
    {

        while (((SceneManager.GetActiveScene() != scene)))
        {

            yield return null;
        }
        headerObj.SetActive(HeaderHooterCommonScript.CheckHeaderFooter(scene, HeaderHooterCommonScript.Type.Header));

    }
}
