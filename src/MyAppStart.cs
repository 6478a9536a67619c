using UnityEngine;

// The ad network's start-up, called by Loading (IronSource's sample start script "MyAppStart" made static). The
// SDK's init(appKey) is not in the ad stand-in, which answers without a start.
public static class MyAppStart
{
    public static void Init()
    {
        Debug.Log("unity-script: MyAppStart Start called");
    }
}
