using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Files the game downloads under persistentDataPath (character images in "chara"), the shared
/// face-part sprite cache and the out-frame dialog.
/// </summary>
public class FileManager : MonoBehaviour
{
    private static FileManager mInstance;
    private static MyDialog mMyDialog;

    /// <summary>
    /// Scheme put before FilePath/CharaFilePath to load a local file through a web request.
    /// </summary>
    public static string URI = "file://";

    public static Dictionary<string, Sprite> spriteDic = new Dictionary<string, Sprite>();

    public static FileManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject obj = new GameObject();
                obj.name = "FileManager";
                mInstance = obj.AddComponent<FileManager>();
                DontDestroyOnLoad(obj);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

    /// <summary>
    /// The MyDialog of the out-frame canvas that Startup creates; found on first use.
    /// </summary>
    public static MyDialog myDialog
    {
        get
        {
            if (mMyDialog == null)
            {
                mMyDialog = FindObjectOfType<MyDialog>();
            }
            return mMyDialog;
        }
    }

    public string FilePath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, fileName);
    }

    public string CharaFilePath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, "chara", fileName);
    }

    public bool FileExists(string fileName)
    {
        return File.Exists(FilePath(fileName));
    }
}
