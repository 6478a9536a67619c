/*
 * Clears the attached Camera's render target when this object is destroyed.
 */
using UnityEngine;

public class CameraTargetTextureUnLoad : MonoBehaviour
{

    void OnDestroy()
    {
        this.GetComponent<Camera>().targetTexture = null;
    }
}
