using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State of the story player (the "ADVManager" object of the story scene), shared through statics:
/// unlocks, scenario ids, flags, player names and the text settings of the config screen.
/// </summary>
public class ADVManager : MonoBehaviour
{
    /// <summary>
    /// Unlocked BGM and movies by upper-case file name; 1 = unlocked.
    /// </summary>
    public static Dictionary<string, int> AlreadyRead_BGM = new Dictionary<string, int>();
    public static Dictionary<string, int> AlreadyRead_Movie = new Dictionary<string, int>();

    /// <summary>
    /// Scenario file name to its index.
    /// </summary>
    public static Dictionary<string, int> ScenarioID = new Dictionary<string, int>();

    /// <summary>
    /// Flags the scenario scripts test, by name.
    /// </summary>
    public static Dictionary<string, bool> BoolDic = new Dictionary<string, bool>();

    public static float messageSpeed = 0.8f;
    public static float messageTransparent = 1.0f;
    public static float autoSpeed = 1f;
    public static float skipSpeed = 1f;
    public static bool forceskip;
    public static bool skip;
    public static bool lipSync = true;
    public static bool isNormalPlay;

    /// <summary>
    /// True while a screen was opened from the story: header and footer stay hidden and the screen
    /// returns to the story when done.
    /// </summary>
    public static bool advReturn;
    public static string returnScene;

    public static string playername = string.Empty;
    public static string playerlastnames = string.Empty;

    /// <summary>
    /// Object name (before the first '_') of the character speaking the current voice.
    /// </summary>
    public static string talkobjname = string.Empty;
}
