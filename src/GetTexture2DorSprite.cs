using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sprites made from image data: from bytes, or from a URL (http or file://) fetched synchronously. The pivot is the
/// bottom-left corner, as in ChangeImageLanguageType.SpriteFromTexture2D.
/// </summary>
public static class GetTexture2DorSprite
{
    public static Sprite SpriteFromBinary(byte[] binary)
    {
        Texture2D texture = new Texture2D(2, 2);
        if (binary == null || !texture.LoadImage(binary))
        {
            return null;
        }
        return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), Vector2.zero);
    }

    /// <summary>
    /// Waits for the request on the spot; null when it fails or the data is no image.
    /// </summary>
    public static Sprite SpriteFromWebRequest(string url)
    {
        UnityWebRequest req = UnityWebRequest.Get(url);
        req.Send();
        while (!req.isDone)
        {
            System.Threading.Thread.Sleep(1);
        }
        if (req.isNetworkError || req.isHttpError)
        {
            return null;
        }
        return SpriteFromBinary(req.downloadHandler.data);
    }
}
