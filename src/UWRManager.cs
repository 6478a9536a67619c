/*
 * Static helper that runs a UnityWebRequest as a coroutine and hands the finished request to a
 * callback. Every StartWebRequest overload fills the missing arguments with null and forwards to
 * the seven-argument form. That form needs a callback and a non-empty url, and it borrows an
 * active MonoBehaviour from the scene to host the ConnectionWebRequest coroutine. The coroutine
 * builds the request from the handlers, method and headers it was given, sends it, reports
 * download progress each frame until it is done, and then passes the request to the callback
 * whatever its outcome. StartWebRequestJson is a POST shorthand that adds a JSON content-type
 * header.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using UnityEngine.Networking;

public static class UWRManager
{
    /// <summary>
    /// 通信コールバック
    /// </summary>
    /// <param name="uwr">UnityWebRequest情報(Nullチェックは呼び出し元限定)</param>
    public delegate void UWRCallback(UnityWebRequest uwr);

    /// <summary>
    /// 通信の進捗レスポンス
    /// </summary>
    /// <param name="progress">進捗(0f～1f)</param>
    public delegate void ProgressCallback(float progress);

    /// <summary>
    /// 通信処理
    /// </summary>
    /// <param name="url">url</param>
    /// <param name="callback">コールバック</param>
    public static void StartWebRequest(string url, UWRCallback callback)
    {
        // A GET-style call: with no method and no handlers, the coroutine falls back to the
        // url-only constructor.
        StartWebRequest(url, null, null, null, null, callback, null);
    }

    /// <summary>
    /// 通信処理
    /// </summary>
    /// <param name="url">url</param>
    /// <param name="method">method(GET, POST, PUT)</param>
    /// <param name="callback">コールバック</param>
    public static void StartWebRequest(string url, string method, UWRCallback callback)
    {
        StartWebRequest(url, method, null, null, null, callback, null);
    }

    /// <summary>
    /// 通信処理
    /// </summary>
    /// <param name="url">url</param>
    /// <param name="method">method(GET, POST, PUT)</param>
    /// <param name="downloadHandler">DownloadHandler(明示的な設定がない場合は内部で設定する)</param>
    /// <param name="uploadHandler">UploadHandler(明示的な設定がない場合は内部で設定する)</param>
    /// <param name="callback">コールバック</param>
    public static void StartWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler, UWRCallback callback)
    {
        StartWebRequest(url, method, downloadHandler, uploadHandler, null, callback, null);
    }

    /// <summary>
    /// 通信処理
    /// </summary>
    /// <param name="url">url</param>
    /// <param name="method">method(GET, POST, PUT)</param>
    /// <param name="downloadHandler">DownloadHandler(明示的な設定がない場合は内部で設定する)</param>
    /// <param name="uploadHandler">UploadHandler(明示的な設定がない場合は内部で設定する)</param>
    /// <param name="callback">コールバック</param>
    /// <param name="progress">進捗報告</param>
    public static void StartWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler, UWRCallback callback, ProgressCallback progress)
    {
        StartWebRequest(url, method, downloadHandler, uploadHandler, null, callback, progress);
    }

    /// <summary>
    /// 通信処理
    /// </summary>
    /// <param name="url">url</param>
    /// <param name="method">method(GET, POST, PUT)</param>
    /// <param name="downloadHandler">DownloadHandler(明示的な設定がない場合は内部で設定する)</param>
    /// <param name="uploadHandler">UploadHandler(明示的な設定がない場合は内部で設定する)</param>
    /// <param name="headers">通信時ヘッダー</param>
    /// <param name="callback">コールバック</param>
    /// 
    public static void StartWebRequest(string url, string method, DownloadHandler downloadHandler,
        UploadHandler uploadHandler, Dictionary<string, string> headers, UWRCallback callback)
    {
        StartWebRequest(url, method, downloadHandler, uploadHandler, headers, callback, null);
    }

    /// <summary>
    /// 通信処理
    /// </summary>
    /// <param name="url">url</param>
    /// <param name="method">method(GET, POST, PUT)</param>
    /// <param name="downloadHandler">DownloadHandler(明示的な設定がない場合は内部で設定する)</param>
    /// <param name="uploadHandler">UploadHandler(明示的な設定がない場合は内部で設定する)</param>
    /// <param name="headers">通信時ヘッダー</param>
    /// <param name="callback">コールバック</param>
    /// <param name="progress">進捗報告</param>
    public static void StartWebRequest(string url, string method, DownloadHandler downloadHandler, 
        UploadHandler uploadHandler, Dictionary<string, string> headers, UWRCallback callback, ProgressCallback progress)
    {
        // With a null callback the method returns without sending anything.
        if (callback != null)
        {
            // An empty url, or no object to host the coroutine, is reported by calling back with
            // null, so callbacks must check uwr for null before use.
            if (string.IsNullOrEmpty(url))
            {
                callback(null);
            }
            else
            {
                var mb = GetMonoBehaviour();
                if (mb == null)
                {
                    callback(null);
                }
                else
                {
                    // The coroutine lives on the borrowed component, so destroying or deactivating
                    // that object stops it and the callback is not called.
                    mb.StartCoroutine(ConnectionWebRequest(url, method, downloadHandler, uploadHandler, headers, callback, progress));
                }
            }
        }
    }

    /// <summary>
    /// Always POST with a JSON content type and no progress reporting; the caller supplies both
    /// handlers.
    /// </summary>
    public static void StartWebRequestJson(string url, DownloadHandler downloadHandler, UploadHandler uploadHandler, UWRCallback callback)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        StartWebRequest(url, UnityWebRequest.kHttpVerbPOST, downloadHandler, uploadHandler, headers, callback, null);
    }

    /// <summary>
    /// 通信用コルーチン
    /// </summary>
    /// <param name="url">url</param>
    /// <param name="method">method(GET, POST, PUT)</param>
    /// <param name="downloadHandler">DownloadHandler(明示的な設定がない場合は内部で設定する)</param>
    /// <param name="uploadHandler">UploadHandler(明示的な設定がない場合は内部で設定する)</param>
    /// <param name="headers">通信時ヘッダー</param>
    /// <param name="callback">コールバック</param>
    /// <param name="progress">進捗報告</param>
    /// <returns></returns>
    static IEnumerator ConnectionWebRequest(string url, string method, DownloadHandler downloadHandler, 
        UploadHandler uploadHandler, Dictionary<string, string> headers, UWRCallback callback, ProgressCallback progress)
    {
        UnityWebRequest request = null;

        if (string.IsNullOrEmpty(url))
        {
            if (callback != null)
            {
                callback(null);
            }
        }
        else
        {
            // If either handler is given, the four-argument constructor is used and the missing
            // handler stays null; for example, a request with only a DownloadHandler sends no
            // body.
            if (downloadHandler != null || uploadHandler !=null)
            {
                request = new UnityWebRequest(url, method, downloadHandler, uploadHandler);
            }
            else
            {
                // With no handlers, the request has no download handler, so the response body is
                // not kept; an empty method uses the url-only constructor and Unity's default GET.
                if (!string.IsNullOrEmpty(method))
                {
                    request = new UnityWebRequest(url, method);
                }
                else
                {
                    request = new UnityWebRequest(url);
                }
            }

            if (headers != null)
            {
                foreach (var pair in headers)
                {
                    request.SetRequestHeader(pair.Key, pair.Value);
                }
            }

            // Send starts the request without blocking; completion is detected by polling isDone
            // rather than by yielding the returned operation.
            request.Send();

            while (request.isDone == false)
            {
                if (progress != null)
                {
                    // downloadProgress runs from 0 to 1 and is reported before each one-frame
                    // wait, so progress is not called again after the request is done.
                    progress(request.downloadProgress);
                }
                yield return null;
            }

            if (callback!=null)
            {
                // The callback receives the request even on network or HTTP errors; callers check
                // isNetworkError or responseCode themselves.
                callback(request);
            }
        }
    }

    /// <summary>
    /// とりあえずBehaviourで探してそれがなければMonoBehaviour継承してるのでも探す
    /// </summary>
    /// <returns>何かしら返す　なければ null</returns>
    private static MonoBehaviour GetMonoBehaviour()
    {
        // Returns the MonoBehaviour of the first object in FindObjectsOfType order that is active
        // in the hierarchy and has one, so which component hosts the coroutine is not fixed; it
        // returns null if none is found.
        MonoBehaviour returnValue = null;
        GameObject[] objectList = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
        foreach (GameObject gObj in objectList)
        {
            if (gObj.activeInHierarchy == true)
            {
                // GetComponent<MonoBehaviour> matches any script deriving from MonoBehaviour.
                MonoBehaviour behavior = gObj.GetComponent<MonoBehaviour>();
                if (behavior != null)
                {
                    returnValue = behavior;
                    break;
                }                
            }
        }

        return returnValue;
    }
}
