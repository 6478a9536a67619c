using UnityEngine;

/// <summary>
/// The body prefab's face slot: its RawImage shows faceTexture; the separately made face object's camera is pointed at it.
/// </summary>
public class charatest : MonoBehaviour
{
    public RenderTexture faceTexture;

    public void SetRawImage(GameObject face)
    {
        face.GetComponentInChildren<Camera>().targetTexture = faceTexture;
    }
}
