using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Persistent application object; checks that the device clock has not been set back, since the
/// story gauge and the login bonus count on it.
/// </summary>
public class ApplicationManager : MonoBehaviour
{
    private static ApplicationManager mInstance;

    /// <summary>
    /// Latest clock time seen by a check during this run.
    /// </summary>
    private DateTime lastCheckTime = DateTime.MinValue;

    public static ApplicationManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject obj = new GameObject();
                obj.name = "ApplicationManager";
                mInstance = obj.AddComponent<ApplicationManager>();
                DontDestroyOnLoad(obj);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

    /// <summary>
    /// Ends at once while the clock only goes forward; if it is behind the last check, the error
    /// dialog is shown again and again until it is not.
    /// </summary>
    public IEnumerator TimeCheckCoroutine()
    {
        while (DateTime.Now < lastCheckTime)
        {
            yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.timeSettingErrorPleaseRestartTheApplication));
        }
        lastCheckTime = DateTime.Now;
    }
}
