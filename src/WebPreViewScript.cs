/*
 * Holds the preview settings in static fields and fills them from two text files in an
 * ExternalResources/config folder beside the data folder. LoadConfigFile reads each file with
 * UnityWebRequest, looping until the request finishes or reports a network error, then scans it
 * line by line. The first file selects a PreViewMode by keyword, and the second sets the server
 * address and a directory name for each resource kind. Values the files do not set keep their
 * defaults, and a failed read leaves that file's values unchanged.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.IO;

public class WebPreViewScript : MonoBehaviour
{
    /// <summary>
    /// Stays empty until a ServerURL line is read.
    /// </summary>
    public static string preViewFileURL = string.Empty;


    /// <summary>
    /// Default directory names for each resource kind; the second config file can replace any of
    /// them.
    /// </summary>
    public static string preViewFileDir_CharaCSV = "characsv/";
    public static string preViewFileDir_CharaImage = "charaimage/";
    public static string preViewFileDir_BG = "bg/";
    public static string preViewFileDir_CG = "cg/";
    public static string preViewFileDir_BGM = "bgm/";
    public static string preViewFileDir_SE = "se/";
    public static string preViewFileDir_VOICE = "voice/";
    public static string preViewFileDir_FaceCSV = "facecsv/";

    /// <summary>
    /// Remains BuildIn when the mode file cannot be read or names no mode.
    /// </summary>
    public static PreViewMode preViewMode = PreViewMode.BuildIn;

    public enum PreViewMode
    {
        AllServer,
        ServerAndLocalAndBuildIn,
        LocalAndBuildIn,
        BuildIn,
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
    /// Runs synchronously: each request is polled in a loop without yielding, so the caller waits
    /// until both reads finish.
    /// </summary>
    public static void LoadConfigFile()
    {
        // FileManagerから情報を持ってきます。
        FileManager fm = FileManager.Instance;

        // configファイル読み込み
        // UnityWebRequestで読み込みます
        // 読み込み完了かエラーが出るまで終了しません
        UnityWebRequest www = UnityWebRequest.Get(FileManager.URI + Application.dataPath + "/../ExternalResources/config/preview_mode.txt");
        www.Send();
        // The loop ends on completion or as soon as a network error is flagged.
        while (!www.isDone)
        {
            if (www.isNetworkError == true)
            {
                break;
            }
        }
        // ネットワークエラーが出なければ内容を見ていきます
        if (www.isNetworkError == false)
        {
            string line;

            // 読み取ったファイルを一行ずつ見る作業、string型で帰ってきます。
            System.IO.TextReader reader = new System.IO.StringReader(www.downloadHandler.text);
            while ((line = reader.ReadLine()) != null)
            {
                // 空行と;から始まる行は読み飛ばす
                if (line.TrimStart().Length == 0)
                {
                    continue;
                }
                // Leading whitespace is removed first, so an indented ';' line is still treated as
                // a comment.
                line = line.TrimStart();
                if (line.Substring(0, 1) == ";")
                {
                    continue;
                }

                // AllServer
                if (line.TrimStart().Length == 9)
                {
                    // A mode keyword matches only by exact length and text after leading
                    // whitespace is removed, so trailing spaces or extra text make the line
                    // ignored. When several lines match, the last one wins. Example: "
                    // LocalAndBuildIn" is 15 characters after trimming and selects
                    // LocalAndBuildIn.
                    if (line.Substring(0, 9) == "AllServer")
                    {
                        preViewMode = PreViewMode.AllServer;
                    }
                }

                // ServerAndLocalAndBuildIn
                if (line.TrimStart().Length == 24)
                {
                    if (line.Substring(0, 24) == "ServerAndLocalAndBuildIn")
                    {
                        preViewMode = PreViewMode.ServerAndLocalAndBuildIn;
                    }
                }

                // LocalAndBuildin
                if (line.TrimStart().Length == 15)
                {
                    if (line.Substring(0, 15) == "LocalAndBuildIn")
                    {
                        preViewMode = PreViewMode.LocalAndBuildIn;
                    }
                }

                // BuildIn
                if (line.TrimStart().Length == 7)
                {
                    if (line.Substring(0, 7) == "BuildIn")
                    {
                        preViewMode = PreViewMode.BuildIn;
                    }
                }
            }

            switch (preViewMode)
            {
                // サーバーからすべての情報を読む
                case PreViewMode.AllServer:
                    Debug.Log("AllServer");
                    break;

                // サーバーから取れなかったらページ内にあるのを読む
                case PreViewMode.ServerAndLocalAndBuildIn:
                    Debug.Log("ServerAndLocalAndBuildIn");
                    break;

                // 外部ファイルを読む
                case PreViewMode.LocalAndBuildIn:
                    Debug.Log("LocalAndBuildIn");
                    break;

                // ビルドインファイルを読む
                case PreViewMode.BuildIn:
                    Debug.Log("BuildIn");
                    break;
            }
        }

        // configファイル読み込み…
        // UnityWebRequestで読み込みます
        // 読み込み完了かエラーが出るまで終了しません
        www = UnityWebRequest.Get(FileManager.URI + Application.dataPath + "/../ExternalResources/config/preview_ServerURL.txt");
        www.Send();
        while (!www.isDone)
        {
            if (www.isNetworkError == true)
            {
                break;
            }
        }
        // ネットワークエラーが出なければ内容を見ていきます
        if (www.isNetworkError == false)
        {
            string line;

            // 読み取ったファイルを一行ずつ見る作業、string型で帰ってきます。
            System.IO.TextReader reader = new System.IO.StringReader(www.downloadHandler.text);
            while ((line = reader.ReadLine()) != null)
            {
                // 空行と;から始まる行は読み飛ばす
                if (line.TrimStart().Length == 0)
                {
                    continue;
                }
                // This line is not trimmed first, so a line counts as a comment only when ';' is
                // its very first character.
                if (line.Substring(0, 1) == ";")
                {
                    continue;
                }

                // URL取得
                if(line.Split('=')[0] == "ServerURL")
                {
                    // A key matches only when it is the whole text before the first '=', so BG =
                    // "x" is not recognised. The value is the text between the first two double
                    // quotes, and a matching line without a quote throws IndexOutOfRangeException.
                    // Example: Chara="img/" sets preViewFileDir_CharaImage to img/.
                    preViewFileURL = line.Split('"')[1];
                    Debug.Log("preViewFileURL = " + preViewFileURL);
                }

                // ディレクトリ取得
                if(line.Split('=')[0] == "Chara")
                {
                    // The key Chara sets the image directory and CharaCSV sets the CSV directory.
                    // Every line is compared against all eight keys.
                    preViewFileDir_CharaImage = line.Split('"')[1];
                    Debug.Log("preViewFileDir_CharaImage = " + preViewFileDir_CharaImage);
                }
                
                // ディレクトリ取得
                if(line.Split('=')[0] == "CharaCSV")
                {
                    preViewFileDir_CharaCSV = line.Split('"')[1];
                    Debug.Log("preViewFileDir_CharaCSV = " + preViewFileDir_CharaCSV);
                }
                
                // ディレクトリ取得
                if(line.Split('=')[0] == "BG")
                {
                    preViewFileDir_BG = line.Split('"')[1];
                    Debug.Log("preViewFileDir_BG = " + preViewFileDir_BG);
                }

                // ディレクトリ取得
                if(line.Split('=')[0] == "CG")
                {
                    preViewFileDir_CG = line.Split('"')[1];
                    Debug.Log("preViewFileDir_CG = " + preViewFileDir_CG);
                }
                
                // ディレクトリ取得
                if(line.Split('=')[0] == "BGM")
                {
                    preViewFileDir_BGM = line.Split('"')[1];
                    Debug.Log("preViewFileDir_BGM = " + preViewFileDir_BGM);
                }
                
                // ディレクトリ取得
                if(line.Split('=')[0] == "SE")
                {
                    preViewFileDir_SE = line.Split('"')[1];
                    Debug.Log("preViewFileDir_SE = " + preViewFileDir_SE);
                }

                // ディレクトリ取得
                if(line.Split('=')[0] == "VOICE")
                {
                    preViewFileDir_VOICE = line.Split('"')[1];
                    Debug.Log("preViewFileDir_VOICE = " + preViewFileDir_VOICE);
                }
                
                // ディレクトリ取得
                if(line.Split('=')[0] == "FaceCSV")
                {
                    preViewFileDir_FaceCSV = line.Split('"')[1];
                    Debug.Log("preViewFileDir_FaceCSV = " + preViewFileDir_FaceCSV);
                }
            }
        }
    }
}
