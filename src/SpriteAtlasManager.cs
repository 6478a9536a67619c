using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

/// <summary>
/// Sprite atlas cache.
/// </summary>
public class SpriteAtlasManager : MonoBehaviour
{
    /// <summary>
    /// The atlas shipped with the app for the set language, e.g. "Atlas/InitialData_en_Atlas".
    /// </summary>
    public static SpriteAtlas spriteAtlas_InitialData;

    // The downloaded item atlas (from the "ui" bundles), tried before the shipped one.
    public static SpriteAtlas spriteAtlas;

    // The downloaded character atlases (from the "adv_bt" bundles) by atlas name, e.g. "chara_01_face_Atlas".
    public static Dictionary<string, SpriteAtlas> spriteAtlasDic = new Dictionary<string, SpriteAtlas>();

    // Bundles of the two caches not read yet.
    public static int processingCount;
    public static bool isDone { get { return processingCount == 0; } }

    // On an item icon: the sprite name that the Image shows once the object is enabled.
    public string filename;

    /// <summary>
    /// Loads the initial-data atlas again, so a language change takes effect.
    /// </summary>
    public static void SpriteAtlasCache_InitialData()
    {
        spriteAtlas_InitialData = Resources.Load<SpriteAtlas>("Atlas/InitialData" + Config.GetLanguage() + "_Atlas");
    }

    public static IEnumerator SpriteAtlasCache()
    {
        yield return Cache(MyAssetBundleManager.bundleName_UI, "ui", atlas => spriteAtlas = atlas);
    }

    public static IEnumerator ADVBTSpriteAtlasCache()
    {
        yield return Cache(MyAssetBundleManager.bundleName_ADVBT, "adv_bt", atlas => spriteAtlasDic[atlas.name] = atlas);
    }

    // Loads each bundle (from the cache or the server) and hands on the atlases it holds.
    private static IEnumerator Cache(List<string> fileNames, string category, System.Action<SpriteAtlas> keep)
    {
        processingCount += fileNames.Count;
        foreach (string fileName in fileNames.ToArray())
        {
            yield return MyAssetBundleManager.Load(fileName, category);
            AssetBundle bundle = MyAssetBundleManager.Open(fileName, category);
            if (bundle != null)
            {
                foreach (SpriteAtlas atlas in bundle.LoadAllAssets<SpriteAtlas>())
                {
                    keep(atlas);
                }
            }
            processingCount--;
        }
    }

    public static void CacheClear()
    {
        spriteAtlas = null;
        spriteAtlasDic.Clear();
    }

    void OnEnable()
    {
        Sprite sprite = null;
        if (spriteAtlas != null)
        {
            sprite = spriteAtlas.GetSprite(filename);
        }
        if (sprite == null && spriteAtlas_InitialData != null)
        {
            sprite = spriteAtlas_InitialData.GetSprite(filename);
        }
        GetComponent<Image>().sprite = sprite;
    }
}
