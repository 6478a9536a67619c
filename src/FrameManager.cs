using UnityEngine;

/// <summary>
/// Persistent manager object, created at startup so scenes can reach FrameManager.Instance.
/// </summary>
public class FrameManager : MonoBehaviour
{
    private static FrameManager mInstance;

    public static FrameManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject obj = new GameObject();
                obj.name = "FrameManager";
                mInstance = obj.AddComponent<FrameManager>();
                DontDestroyOnLoad(obj);
            }
            Assert.NonNull(mInstance);
            return mInstance;
        }
    }
}
