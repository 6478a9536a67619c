// The Player's table for moving between screens: the hand-off scene Stopover with its % gauge and
// now-loading marks, and the title Top: its title image in the set language (ChangeImageLanguageType) on a canvas
// shown once loaded (CanvasGroupAutoLoadSceneAlpha), and the start button that changes to MyPage (ChangeSceneAsync).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void RegisterScreens()
        {
            Scenes["Stopover"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                Stopover stopover = Add<Stopover>("Stopover", canvas);
                stopover.text = Add<Text>("Percent", canvas);
                stopover.gaugeMaskScript = Add<GaugeMaskScript>("Gauge", canvas);
                nowloading marks = Add<nowloading>("NowLoading", canvas);
                Set(marks, "images", new Image[4]);
                Set(stopover, "NowLoading", marks.gameObject);
            };
            Scenes["Top"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas), typeof(CanvasGroupAutoLoadSceneAlpha));
                Set(Obj("Title", canvas, typeof(Image), typeof(ChangeImageLanguageType)).GetComponent<ChangeImageLanguageType>(), "baseFileName", "title.png");
                Bind(Add<Button>("Start", canvas), canvas.AddComponent<ChangeSceneAsync>(), "LoadSceneAsync", "MyPage");
            };
        }
    }
}
