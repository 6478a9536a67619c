using UnityEngine;

/// <summary>
/// The ad network's start, called by Loading when the game starts.
/// </summary>
public static class MyAppStart
{
    public static void Init()
    {
        Debug.Log("MyAppStart.Init");
    }
}
