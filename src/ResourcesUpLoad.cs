/*
 * Keeps a local copy of server resources in sync and uploads chosen files to the same server. On
 * Start, DownloadResources compares a server timestamp with one saved in persistentDataPath. If
 * they differ, it fetches the file list and per-file dates, downloads only the changed files one
 * at a time, and then saves both date files. Uploads post one file, or each file of a folder, in
 * turn. All these coroutines share the isProcessing flag, which serialises transfers and keeps the
 * progress coroutines looping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.IO;
using LitJson;


public class ResourcesUpLoad : MonoBehaviour
{
    public Text text;

    public Image image;

    public Text filenametext;

    public Text progress;

    public Text num;

    /// <summary>
    /// This is true while a transfer runs, so an upload started during it returns at once. Clearing
    /// it also ends the progress display loops.
    /// </summary>
    bool isProcessing;
    public static string baseURL = "http://files.example/sharefile/user/Test/php/";

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DownloadResources());
    }

    // Update is called once per frame
    void Update()
    {
    }








    IEnumerator DownloadResources()
    {
        isProcessing = true;

        bool update = false;

        // サーバーの方のファイル生成日付を取得
        UnityWebRequest request = UnityWebRequest.Get(baseURL + "GetResourcesCreateTime.php");
        // Yielding the Send operation resumes the coroutine once the response has arrived. The raw
        // bytes are kept so they can be written to disk only after a complete sync.
        yield return request.Send();
        byte[] createTimeBytes = request.downloadHandler.data;

        // 同じファイル名がクライアント側に存在するとき
        if (File.Exists(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesCreateTime.dat")))
        {
            // サーバーの方の最新日付情報
            string nowText = request.downloadHandler.text;

            string beforeText;

            // The saved timestamp and the server's are compared as whole strings, so any
            // difference, whitespace included, triggers an update. A missing saved file triggers
            // one as well.
            FileInfo readFile = new FileInfo(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesCreateTime.dat"));
            using (StreamReader reader = new StreamReader(readFile.OpenRead(), System.Text.Encoding.UTF8))
            {
                beforeText = reader.ReadToEnd();
            }

            if (beforeText != nowText)
            {
                update = true;
            }
            else
            {
                Debug.Log("あああああ");
            }
        }
        // 同じファイル名がクライアント側に存在しないとき
        else
        {
            update = true;
        }
        

        // ファイル名と新しく生成された日付ファイルの中身が違っていればファイル名を取得　
        if (update)
        {
            List<string> filenames = new List<string>();

            // サーバー内にあるファイル名を取得
            request = UnityWebRequest.Get(baseURL + "GetResourcesFileName.php");
            yield return request.Send();
            // The file list must be a JSON array of strings. JsonMapper throws on any other shape,
            // which stops the sync before anything downloads.
            string[] results = JsonMapper.ToObject<string[]>(request.downloadHandler.text);
            byte[] filenameBytes = request.downloadHandler.data;

            // サーバー上にある日付のファイルをダウンロード
            request = UnityWebRequest.Get(baseURL + "GetResourcesDate.php");
            yield return request.Send();
            // These per-file dates are persisted after a successful sync and serve as the baseline
            // for the next filter.
            byte[] dateBytes = request.downloadHandler.data;

            // サーバーの方の最新日付情報
            JsonData nowJson = JsonMapper.ToObject(request.downloadHandler.text);

            Debug.Log(request.downloadHandler.text);

            // ローカル上にあればファイルが変更されているファイル名のみフィルダリング
            if (File.Exists(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesDate.dat")))
            {
                Debug.Log("いいいいい");

                // 日付ファイルを取得
                JsonData beforeJson;
                FileInfo readFile = new FileInfo(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesDate.dat"));
                using (StreamReader reader = new StreamReader(readFile.OpenRead(), System.Text.Encoding.UTF8))
                {
                    beforeJson = JsonMapper.ToObject(reader.ReadToEnd());
                }

                // 全ファイル名を回して日付が異なっていればフィルダリング
                for (int i = 0; i < results.Length; i++)
                {
                    try
                    {
                        // A file is queued when its server date string differs from the saved one.
                        // Any exception during the lookup, such as a name missing from the saved
                        // dates, also queues it, so new files are fetched. Example: saved
                        // {a:1,b:2} and server {a:1,b:3,c:1} queue b and c.
                        if (nowJson[results[i]].ToString() != beforeJson[results[i]].ToString())
                        {
                            filenames.Add(results[i]);
                        }
                    }
                    catch
                    {
                        filenames.Add(results[i]);
                    }
                }
            }
            // なければ無条件で全ファイルを取得
            else
            {
                // Without saved dates, every listed file is downloaded.
                for (int i = 0; i < results.Length; i++)
                {
                    filenames.Add(results[i]);
                }
            }




            // ファイルダウンロード中のUI設定
            filenametext.text = string.Empty;
            progress.text = string.Empty;
            num.text = string.Empty;
            filenametext.gameObject.SetActive(true);
            progress.gameObject.SetActive(true);
            num.gameObject.SetActive(true);

            // The flag is cleared so the first pass does not wait; each file then sets it for its
            // own download and clears it after saving.
            isProcessing = false;

            // ファイルダウンロード後保存して処理
            for (int i = 0; i < filenames.Count; i++)
            {
                while (isProcessing)
                {
                    yield return null;
                }

                isProcessing = true;

                WWWForm form = new WWWForm();

                Debug.Log(filenames[i]);

                // ファイル名送信用
                form.AddField("filename", filenames[i]);

                request = UnityWebRequest.Post(baseURL + "DownloadResources.php", form);


                // Shows the position in the batch, for example "3 / 7" while the third of seven
                // files downloads.
                num.text = (i + 1) + " / " + filenames.Count;
                // This starts before the send and polls the same request each frame until it shows
                // 100% or the flag is cleared.
                StartCoroutine(UnityWebRequestDownloadProgressShow(filenames[i], request));
                


                yield return request.Send();

                while (request.downloadProgress < 1)
                {
                    yield return null;
                }

                // 取得に失敗したら保存せずに終える
                if (request.isNetworkError || request.isHttpError)
                {
                    // A failed file stops the loop without saving that file, and the flag stays
                    // set until the end of the coroutine. Files saved earlier remain.
                    break;
                }

                // Only the name part is kept, so the file is written directly into
                // persistentDataPath, replacing any file of the same name.
                File.WriteAllBytes(Application.persistentDataPath + "/" + Path.GetFileName(filenames[i]), request.downloadHandler.data);

                isProcessing = false;
            }

            // ファイルダウンロード中のUI非アクティブ化
            filenametext.gameObject.SetActive(false);
            progress.gameObject.SetActive(false);
            num.gameObject.SetActive(false);

            // 日付ファイルは全ファイルを保存できたときだけ保存する（途中で終われば次回取り直す）
            if (!request.isNetworkError && !request.isHttpError)
            {
                // request is the last one sent: the final download after a full loop, the failed
                // one after a break, or the date request when nothing changed. The date files are
                // written only when it succeeded, so an interrupted sync retries on the next
                // launch.
                File.WriteAllBytes(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesCreateTime.dat"), createTimeBytes);
                File.WriteAllBytes(Application.persistentDataPath + "/" + Path.GetFileName("GetResourcesDate.dat"), dateBytes);
            }
        }

        // This also covers the path with no update and a loop ended by break, where the flag was
        // still set.
        isProcessing = false;
    }


    public void Folder_Browser_Dialog()
    {
        string folder = FileDialog.OpenFolder();
        if (string.IsNullOrEmpty(folder)) return;
        // Directory.GetFiles lists only the folder's top-level files. Every file is read into
        // memory before the first upload starts, and both lists keep the same order, so index i
        // pairs a name with its bytes.
        List<string> paths = new List<string>(Directory.GetFiles(folder));
        StartCoroutine(PushMultiDataProcessing(paths.ConvertAll(Path.GetFileName), paths.ConvertAll(File.ReadAllBytes)));
    }

    public void Open_File_Dialog()
    {
        string path = FileDialog.OpenFile();
        if (string.IsNullOrEmpty(path)) return;
        StartCoroutine(PushDataProcessing(Path.GetFileName(path), File.ReadAllBytes(path)));
    }



    IEnumerator PushMultiDataProcessing(List<string> filenames, List<byte[]> dataList)
    {
        // When a transfer is already running, the whole batch is dropped rather than queued.
        if (isProcessing == true)
        {
            yield break;
        }
        filenametext.text = string.Empty;
        progress.text = string.Empty;
        num.text = string.Empty;
        filenametext.gameObject.SetActive(true);
        progress.gameObject.SetActive(true);
        num.gameObject.SetActive(true);

        for (int i = 0; i < dataList.Count;i++)
        {
            while (isProcessing)
            {
                yield return null;
            }

            // The flag is held until the response returns, and the progress coroutine started
            // below loops only while it stays set.
            isProcessing = true;

            WWWForm form = new WWWForm();

            Debug.Log(filenames[i]);

            // ファイル名送信用
            form.AddBinaryData("file", dataList[i], filenames[i], "file");
            form.AddField("filename", filenames[i]);

            // 画像ファイル送信
            UnityWebRequest request = UnityWebRequest.Post(baseURL + "UpLoadFile.php", form);


            num.text = (i + 1) + " / " + dataList.Count;
            StartCoroutine(UnityWebRequestUpLoadProgressShow(filenames[i], request));

            yield return request.Send();
            // Only HTTP errors are logged as errors; a network error takes the else branch. Either
            // way the batch continues with the next file.
            if (request.isHttpError == true)
            {
                Debug.Log(request.error);
            }
            else
            {
                Debug.Log(request.responseCode);
                Debug.Log(request.downloadHandler.text);
            }

            isProcessing = false;
        }


        filenametext.gameObject.SetActive(false);
        progress.gameObject.SetActive(false);
        num.gameObject.SetActive(false);
    }

    IEnumerator PushDataProcessing(string filename, byte[] data)
    {
        if (isProcessing == true)
        {
            yield break;
        }

        isProcessing = true;
        filenametext.text = string.Empty;
        progress.text = string.Empty;
        filenametext.gameObject.SetActive(true);
        progress.gameObject.SetActive(true);

        WWWForm form = new WWWForm();

        Debug.Log(filename);

        // ファイル名送信用
        form.AddBinaryData("file", data, filename, "file");
        form.AddField("filename", filename);

        // 画像ファイル送信
        UnityWebRequest request = UnityWebRequest.Post(baseURL + "UpLoadFile.php", form);
        StartCoroutine(UnityWebRequestUpLoadProgressShow(filename, request));
        yield return request.Send();
        if (request.isHttpError == true)
        {
            Debug.Log(request.error);
        }
        else
        {
            Debug.Log(request.responseCode);
            Debug.Log(request.downloadHandler.text);
        }

        isProcessing = false;
        filenametext.gameObject.SetActive(false);
        progress.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the file name and an integer percentage each frame; an uploadProgress of 0.456 shows
    /// "45%". It stops when progress reaches 1 or isProcessing is cleared, whichever comes first.
    /// </summary>
    public IEnumerator UnityWebRequestUpLoadProgressShow(string filename, UnityWebRequest request)
    {
        while (isProcessing)
        {
            Debug.Log(filename + " : " + request.uploadProgress);
            filenametext.text = filename;
            progress.text = ((int)(request.uploadProgress * 100)).ToString() + "%";
            
            if (request.uploadProgress >= 1)
            {
                yield break;
            }
            yield return null;
        }
    }

    public IEnumerator UnityWebRequestDownloadProgressShow(string filename, UnityWebRequest request)
    {
        // This tracks the highest progress seen, so the shown percentage never moves backwards
        // between frames.
        float shownProgress = 0;
        while (isProcessing)
        {
            if (shownProgress < request.downloadProgress)
            {
                shownProgress = request.downloadProgress;
            }

            Debug.Log(filename + " : " + shownProgress);
            filenametext.text = filename;
            progress.text = ((int)(shownProgress * 100)).ToString() + "%";

            if (shownProgress >= 1)
            {
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Builds a sprite that covers the whole texture, with its pivot at the bottom-left corner. A
    /// null or destroyed texture yields null.
    /// </summary>
    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite sprite = null;

        if (texture)
        {
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }

        return sprite;
    }

    public Sprite SpriteFromFile(string path)
    {
        Sprite sprite = null;

        Texture2D tex2D = Texture2DFromFile(path);

        if (tex2D)
        {
            sprite = SpriteFromTexture2D(tex2D);
        }

        tex2D = null;

        return sprite;
    }

    /// <summary>
    /// Returns null when the file does not exist. Otherwise it reads all the bytes, and LoadImage
    /// decodes PNG or JPEG data, replacing the 2×2 placeholder size with the image's own; the
    /// texture has no mipmaps.
    /// </summary>
    public Texture2D Texture2DFromFile(string path)
    {
        Texture2D tex = null;

        if (File.Exists(path))
        {
            System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.BinaryReader bin = new System.IO.BinaryReader(fs);
            byte[] bytes = bin.ReadBytes((int)bin.BaseStream.Length);
            bin.Close();
            fs.Dispose();
            fs = null;

            if (bytes != null)
            {
                tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                tex.LoadImage(bytes);
            }

            bytes = null;
        }

        return tex;
    }
}
