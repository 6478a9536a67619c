using UnityEngine;
using UnityEngine.U2D;

/// <summary>
/// Sprite atlas cache.
/// </summary>
public class SpriteAtlasManager : MonoBehaviour
{
    /// <summary>
    /// The atlas shipped with the app for the set language, e.g. "Atlas/InitialData_en_Atlas".
    /// </summary>
    public static SpriteAtlas spriteAtlas_InitialData;

    /// <summary>
    /// Loads the initial-data atlas again, so a language change takes effect.
    /// </summary>
    public static void SpriteAtlasCache_InitialData()
    {
        spriteAtlas_InitialData = Resources.Load<SpriteAtlas>("Atlas/InitialData" + Config.GetLanguage() + "_Atlas");
    }
}
