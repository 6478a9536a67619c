// The Player's table for the asset download: the "DownloadAssets" scene holding Loading (its gauge and "N%" Text come
// as placeholders).
using UnityEngine;

namespace Player
{
    public static partial class SceneTable
    {
        static void RegisterDownload()
        {
            Scenes["DownloadAssets"] = () => Obj("Loading", Obj("Canvas", null, typeof(Canvas)), typeof(Loading));
        }
    }
}
