/*
 * Loads a language-specific image into the Image on this GameObject. The file name is built by
 * inserting Config.GetLanguage() between baseFileName's stem and extension, so "title.png" becomes
 * "title" + language + ".png". ProcessCoroutine first looks for that name passed through
 * Encrypt_Decrypt.EncryptionString and falls back to the plain name. It then downloads the file
 * through UnityWebRequestTexture from FileManager.URI and assigns the result as a sprite. The
 * static count and isProcessing are shared by every instance, so isProcessing reports whether any
 * instance is still loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;

public class ChangeImageLanguageType : MonoBehaviour
{
    /// <summary>
    /// Number of ProcessCoroutine runs in progress across all instances; it goes up at the start
    /// and down either when no file is found or after the sprite is set.
    /// </summary>
    public static int count;
    /// <summary>
    /// Shared busy flag; ProcessCoroutine clears it only when count drops back to zero.
    /// </summary>
    public static bool isProcessing = false;
    FileManager filemanager;
    /// <summary>
    /// 画像
    /// </summary>
    Image image;

    /// <summary>
    /// 基礎となる名前
    /// </summary>
    [SerializeField]
    string baseFileName = string.Empty;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        // Each instance's Awake sets the shared counter back to zero.
        count = 0;
        filemanager = FileManager.Instance;
        // The sprite is written to the Image on this same GameObject, so one must be present.
        image = GetComponent<Image>();
    }

    // Use this for initialization
    void Start()
    {
        // Running as a coroutine lets the request finish across frames instead of blocking Start.
        StartCoroutine(ProcessCoroutine());
    }

    /// <summary>
    /// 画像の処理
    /// </summary>
    void Process()
    {
        isProcessing = true;

        Debug.Log(Path.GetFileNameWithoutExtension(baseFileName) + Config.GetLanguage() + Path.GetExtension(baseFileName));

        UnityWebRequest req = UnityWebRequestTexture.GetTexture(FileManager.URI + filemanager.FilePath(Path.GetFileNameWithoutExtension(baseFileName) + Config.GetLanguage() + Path.GetExtension(baseFileName)), true);
        req.Send();
        while(req.downloadProgress < 1)
        {
            Debug.Log(req.downloadProgress);
        }
        Debug.Log(req.downloadProgress);
        image.sprite = SpriteFromTexture2D(DownloadHandlerTexture.GetContent(req));
        image.SetNativeSize();

        isProcessing = false;
    }

    IEnumerator ProcessCoroutine()
    {
        count++;

        string filename = Encrypt_Decrypt.EncryptionString(Path.GetFileNameWithoutExtension(baseFileName) + Config.GetLanguage() + Path.GetExtension(baseFileName));

        bool decrypt = false;
        // The encrypted name is tried first; only if FileManager does not find it is the plain
        // name used.
        if (filemanager.FileExists(filename) == false)
        {
            //暗号化されていないファイルかも
            filename = Path.GetFileNameWithoutExtension(baseFileName) + Config.GetLanguage() + Path.GetExtension(baseFileName);
        }

        // When neither name exists, the increment is undone and the image is left unchanged, and
        // isProcessing is not touched.
        if (filemanager.FileExists(filename) == false)
        {
            //ファイルが存在しない
            count--;
            yield break;
        }



        isProcessing = true;

        //リクエスト作成
        UnityWebRequest req = UnityWebRequestTexture.GetTexture(FileManager.URI + filemanager.FilePath(filename), true);
        // ProcessingCheck sets isProcessing true every frame until it is stopped after the sprite
        // is assigned.
        IEnumerator coroutine = ProcessingCheck();
        StartCoroutine(coroutine);

        //リクエストを送る
        yield return req.Send();

        if (decrypt == true)
        {
            byte[] binary = Encrypt_Decrypt.Decryption(req.downloadHandler.data);
            image.sprite = GetTexture2DorSprite.SpriteFromBinary(binary);
        }
        else
        {
            image.sprite = SpriteFromTexture2D(DownloadHandlerTexture.GetContent(req));
        }

        // Resizes the Image's rect to the sprite's pixel size.
        image.SetNativeSize();
        StopCoroutine(coroutine);
        count--;
        // Only the last load to finish clears the shared flag.
        if (count == 0)
        {
            isProcessing = false;
        }
        yield return null;

    }

    IEnumerator ProcessingCheck()
    {
        while (true)
        {
            isProcessing = true;
            yield return null;
        }
    }

    /// <summary>
    /// Returns null when the texture is missing; otherwise the sprite covers the whole texture with
    /// its pivot at the bottom-left corner (Vector2.zero).
    /// </summary>
    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite sprite = null;
        if (texture)
        {
            sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
        }
        return sprite;
    }
}
