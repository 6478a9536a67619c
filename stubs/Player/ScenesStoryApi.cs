// The Player's table for the first start: the "LanguageSelect" scene with ConfigLanguageSelect, its three language
// buttons (SetLanguageType 0 de, 1 fr, 2 en) with their labels, and the header shown until the first start is done.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void RegisterStoryApi()
        {
            Scenes["LanguageSelect"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                ConfigLanguageSelect select = Add<ConfigLanguageSelect>("ConfigLanguageSelect", canvas);
                LanguageButtons(select, canvas);
            };
        }

        // The three language buttons under parent (SetLanguageType 0 de, 1 fr, 2 en), each with its label.
        static void LanguageButtons(ConfigLanguageSelect select, GameObject parent)
        {
            string[] names = { "de", "fr", "en" };
            for (int i = 0; i < names.Length; i++)
            {
                Button button = Bind(Add<Button>("Button_" + names[i], parent), select, "SetLanguageType", i);
                Set(select, "buttonText_" + names[i], Add<Text>("Text", button.gameObject));
            }
        }
    }
}
