using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game's own download and cache of asset bundles: the list from the server, each bundle kept under
/// persistentDataPath/Cache/<category>/ between runs (MenuScript's clear-cache deletes that folder) and loaded from
/// there, the manifests of six categories, and the banner sprites taken out of the banner bundles.
/// </summary>
public static class MyAssetBundleManager
{
    // Bundle names by category, filled by Loading from the list; the categories loaded later are taken from here.
    public static List<string> bundleName_CG = new List<string>();
    public static List<string> bundleName_BG = new List<string>();
    public static List<string> bundleName_BGM = new List<string>();
    public static List<string> bundleName_SE = new List<string>();
    public static List<string> bundleName_SYSSE = new List<string>();
    public static List<string> bundleName_VOICE = new List<string>();
    public static List<string> bundleName_BANNER = new List<string>();
    public static List<string> bundleName_ADVBT = new List<string>();
    public static List<string> bundleName_UI = new List<string>();

    // Each category's manifest as bundle name → hash; null until its manifest has been fetched.
    public static Dictionary<string, Hash128> assetBundleManifestDic_BG { get { return Manifest("bg"); } }
    public static Dictionary<string, Hash128> assetBundleManifestDic_BGM { get { return Manifest("bgm"); } }
    public static Dictionary<string, Hash128> assetBundleManifestDic_CG { get { return Manifest("cg"); } }
    public static Dictionary<string, Hash128> assetBundleManifestDic_BANNER { get { return Manifest("banner"); } }
    public static Dictionary<string, Hash128> assetBundleManifestDic_UI { get { return Manifest("ui"); } }
    public static Dictionary<string, Hash128> assetBundleManifestDic_ADVBT { get { return Manifest("adv_bt"); } }

    // The categories that have a manifest, and those manifests by category once fetched.
    private static readonly string[] manifestCategories = { "bg", "bgm", "cg", "banner", "ui", "adv_bt" };
    private static Dictionary<string, Dictionary<string, Hash128>> manifests = new Dictionary<string, Dictionary<string, Hash128>>();

    // Loads started by Load and not finished yet.
    public static int count;
    public static bool isDone { get { return count == 0; } }

    // Loaded bundles by cache path, and the sprites taken out of them.
    private static Dictionary<string, AssetBundle> assetBundleDic = new Dictionary<string, AssetBundle>();
    private static Dictionary<string, Sprite> loadedDataDic = new Dictionary<string, Sprite>();

    // The list is needed to go on, so a failed request is retried after the network dialog.
    public static IEnumerator AssetBundleListLoadAsync()
    {
        while (NBPTMainSystem.assetBundleList == null)
        {
            WWWForm form = new WWWForm();
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);
            UnityWebRequest request = UnityWebRequest.Post(NBPTMainSystem.apiURL + "assetbundle/list", form);
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("assetbundle/list : " + request.error);
                yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress));
                continue;
            }
            NBPTMainSystem.assetBundleList = JsonMapper.ToObject<NBPTMainSystem.AssetBundleList>(request.downloadHandler.text);
        }
    }

    // Downloads the bundle into the cache unless it is there already with the hash its category's manifest gives
    // (waiting for that manifest first; retrying until the bundle arrives), then loads it.
    public static IEnumerator Load(string fileName, string category)
    {
        count++;
        while (System.Array.IndexOf(manifestCategories, category) >= 0 && Manifest(category) == null)
        {
            yield return null;
        }
        while (!Cached(fileName, category))
        {
            UnityWebRequest request = BundleRequest(fileName, category);
            yield return request.SendWebRequest();
            Store(request, fileName, category);
        }
        Open(fileName, category);
        count--;
    }

    public static IEnumerator BG_AssetBundleManifestLoadAsync() { yield return ManifestLoadAsync("bg"); }
    public static IEnumerator BGM_AssetBundleManifestLoadAsync() { yield return ManifestLoadAsync("bgm"); }
    public static IEnumerator CG_AssetBundleManifestLoadAsync() { yield return ManifestLoadAsync("cg"); }
    public static IEnumerator BANNER_AssetBundleManifestLoadAsync() { yield return ManifestLoadAsync("banner"); }
    public static IEnumerator UI_AssetBundleManifestLoadAsync() { yield return ManifestLoadAsync("ui"); }
    public static IEnumerator ADVBT_AssetBundleManifestLoadAsync() { yield return ManifestLoadAsync("adv_bt"); }

    // A category's manifest bundle is named after the category and fetched fresh each time; on failure the
    // manifest is left as it was (Loading retries while it is null).
    private static IEnumerator ManifestLoadAsync(string category)
    {
        UnityWebRequest request = BundleRequest(category, category);
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log("manifest " + category + " : " + request.error);
            yield break;
        }
        AssetBundle bundle = AssetBundle.LoadFromMemory(request.downloadHandler.data);
        AssetBundleManifest manifest = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
        Dictionary<string, Hash128> dic = new Dictionary<string, Hash128>();
        foreach (string name in manifest.GetAllAssetBundles())
        {
            dic[name] = manifest.GetAssetBundleHash(name);
        }
        bundle.Unload(false);
        manifests[category] = dic;
    }

    // Unloads the loaded bundles and forgets the names and manifests, which Loading fetches again.
    public static void CacheClear()
    {
        foreach (AssetBundle bundle in assetBundleDic.Values)
        {
            bundle.Unload(false);
        }
        assetBundleDic.Clear();
        foreach (List<string> names in new[] { bundleName_CG, bundleName_BG, bundleName_BGM, bundleName_SE, bundleName_SYSSE, bundleName_VOICE, bundleName_BANNER, bundleName_ADVBT, bundleName_UI })
        {
            names.Clear();
        }
        manifests.Clear();
    }

    public static void LoadedDataCacheClear()
    {
        loadedDataDic.Clear();
    }

    // The banner sprite of that name from the banner bundles; one not yet in the cache is downloaded on the spot,
    // since the notice list needs the sprite at once. Null if no banner bundle holds it.
    public static Sprite GetAssetBundleBANNER(string name)
    {
        Sprite sprite;
        if (loadedDataDic.TryGetValue(name, out sprite))
        {
            return sprite;
        }
        foreach (string fileName in bundleName_BANNER)
        {
            if (!Cached(fileName, "banner"))
            {
                UnityWebRequest request = BundleRequest(fileName, "banner");
                request.SendWebRequest();
                while (!request.isDone)
                {
                    Thread.Sleep(1);
                }
                Store(request, fileName, "banner");
            }
            AssetBundle bundle = File.Exists(CachePath(fileName, "banner")) ? Open(fileName, "banner") : null;
            if (bundle != null && bundle.Contains(name))
            {
                sprite = bundle.LoadAsset<Sprite>(name);
                loadedDataDic[name] = sprite;
                break;
            }
        }
        return sprite;
    }

    private static string CachePath(string fileName, string category)
    {
        return Path.Combine(Application.persistentDataPath, "Cache", category, fileName);
    }

    // Whether the bundle is in the cache, downloaded with the hash its category's manifest gives (kept beside it).
    private static bool Cached(string fileName, string category)
    {
        string path = CachePath(fileName, category);
        return File.Exists(path) && File.Exists(path + ".hash") && File.ReadAllText(path + ".hash") == ManifestHash(fileName, category);
    }

    // The hash the category's manifest gives the bundle; "" for a category without a manifest.
    private static string ManifestHash(string fileName, string category)
    {
        return Manifest(category)?.GetValueOrDefault(fileName).ToString() ?? "";
    }

    // The category's manifest; null until fetched.
    private static Dictionary<string, Hash128> Manifest(string category)
    {
        Dictionary<string, Hash128> manifest;
        manifests.TryGetValue(category, out manifest);
        return manifest;
    }

    private static UnityWebRequest BundleRequest(string fileName, string category)
    {
        WWWForm form = new WWWForm();
        form.AddField("category", category);
        form.AddField("fileName", fileName);
        return UnityWebRequest.Post(NBPTMainSystem.apiURL + "assetbundle/get", form);
    }

    private static void Store(UnityWebRequest request, string fileName, string category)
    {
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log("assetbundle " + category + "/" + fileName + " : " + request.error);
            return;
        }
        Debug.Log("assetbundle downloaded : " + category + "/" + fileName);
        Directory.CreateDirectory(Path.GetDirectoryName(CachePath(fileName, category)));
        File.WriteAllBytes(CachePath(fileName, category), request.downloadHandler.data);
        File.WriteAllText(CachePath(fileName, category) + ".hash", ManifestHash(fileName, category));
    }

    // The loaded bundle of that file, kept by its cache path.
    public static AssetBundle Open(string fileName, string category)
    {
        string path = CachePath(fileName, category);
        AssetBundle bundle;
        if (!assetBundleDic.TryGetValue(path, out bundle))
        {
            bundle = AssetBundle.LoadFromFile(path);
            assetBundleDic[path] = bundle;
        }
        return bundle;
    }
}
