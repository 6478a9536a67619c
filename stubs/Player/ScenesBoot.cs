// The Player's table for the boot: the persistent header, footer, out-frame canvas with the dialog, event system and
// ad objects that Startup instantiates, and the privacy policy scene.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        // A button's inspector binding: on click, target.method(args).
        public static Button Bind(Button button, Object target, string method, params object[] args)
        {
            button.onClick.persistentCalls.Add(new PersistentCall { target = target, methodName = method, arguments = args });
            return button;
        }

        // A dialog panel of MyDialog: inactive, faded by AlphaMotion, with its Text.
        private static GameObject DialogPanel(MyDialog dialog, string name, string panelField, string textField)
        {
            GameObject panel = Obj(name, dialog.gameObject, typeof(CanvasGroup), typeof(AlphaMotion));
            panel.SetActive(false);
            Set(dialog, panelField, panel);
            Set(dialog, textField, Add<Text>("Text", panel));
            return panel;
        }

        static void RegisterBoot()
        {
            Prefabs["Prefab/Canvas/Header_Simple"] = () =>
            {
                GameObject header = Obj("Header_Simple", null, typeof(Canvas), typeof(HeaderManager), typeof(HeaderPagenameManager));
                Obj("GemCount", header, typeof(Text), typeof(NBPTGemTextUpdate));
                return header;
            };
            Prefabs["Prefab/Canvas/Footer_Simple"] = () => Obj("Footer_Simple", null, typeof(Canvas), typeof(FooterManager));
            Prefabs["Prefab/OutFrameCanvas"] = () =>
            {
                GameObject canvas = Obj("OutFrameCanvas", null, typeof(Canvas));
                MyDialog dialog = Add<MyDialog>("MyDialog", canvas);
                GameObject yesno = DialogPanel(dialog, "YESNO", "yesno", "yesnoText");
                Bind(Add<Button>("YES", yesno), dialog, "DecideYESNO", true);
                Bind(Add<Button>("NO", yesno), dialog, "DecideYESNO", false);
                Bind(Add<Button>("OK", DialogPanel(dialog, "OK", "ok", "okText")), dialog, "DecideOK");
                DialogPanel(dialog, "NOTIFY", "notify", "notifyText");
                return canvas;
            };
            Prefabs["Prefab/EventSystem"] = () => Obj("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule));
            Prefabs["Prefab/MyIronSourceEventsPrefab"] = () => Obj("MyIronSourceEventsPrefab", null, typeof(IronSourceEvents));
            Prefabs["Prefab/TapjoyUnity"] = () => Obj("TapjoyUnity");
            Scenes["PrivacyPolicy"] = () =>
            {
                GameObject content = Obj("Content", Obj("ScrollView", Obj("Canvas", null, typeof(Canvas)), typeof(ScrollRect)));
                Add<SystemTextManager>("SystemTextManager").targetText = Add<Text>("Text", content);
            };
        }
    }
}
