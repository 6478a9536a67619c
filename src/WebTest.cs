using UnityEngine;

/// <summary>
/// Holds the card game's JsonRequestController on a persistent object, and shows who is logged in
/// to the card API.
/// </summary>
public class WebTest : MonoBehaviour
{
    private static WebTest mInstance;

    public static WebTest Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject obj = new GameObject();
                obj.name = "WebTest";
                mInstance = obj.AddComponent<WebTest>();
                obj.AddComponent<JsonRequestController>();
                DontDestroyOnLoad(obj);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }

    /// <summary>
    /// Creates the holder object on first use.
    /// </summary>
    public static JsonRequestController jrc
    {
        get { return Instance.GetComponent<JsonRequestController>(); }
    }

    /// <summary>
    /// From the Login reply; empty before it.
    /// </summary>
    public static string userId
    {
        get { return UserDataController.getUserData != null ? UserDataController.getUserData.user_id : string.Empty; }
    }

    /// <summary>
    /// From the Home reply; empty before it.
    /// </summary>
    public static string userName
    {
        get { return UserDataController.userPlayData != null && UserDataController.userPlayData.user_data != null ? UserDataController.userPlayData.user_data.name : string.Empty; }
    }
}
