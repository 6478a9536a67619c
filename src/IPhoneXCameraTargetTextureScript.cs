using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds a render texture reference and has no behaviour.
/// </summary>
public class IPhoneXCameraTargetTextureScript : MonoBehaviour {

    public RenderTexture iPhoneX_RT;

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update () {
    }
}
