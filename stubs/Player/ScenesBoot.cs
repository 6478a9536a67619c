// The Player's table for the boot: the persistent header, footer, out-frame canvas with the dialog, event system and
// ad objects that Startup instantiates, and the privacy policy scene with its accept button.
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
            // A Unity inspector binding carries at most one argument per call, while this list
            // takes any number; the scenes in these files pass none or one.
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
                header.GetComponent<HeaderManager>().PurchaseGemsPrefab = Resources.Load<GameObject>("Prefab/PurchaseGems");
                Bind(Add<Button>("GemButton", header), header.GetComponent<HeaderManager>(), "ShowPurchaseGems");
                Obj("GemCount", header, typeof(Text), typeof(NBPTGemTextUpdate));
                var pages = header.GetComponent<HeaderPagenameManager>();
                pages.pageNameUI = Obj("PageName", header);
                pages.scrollRect = Add<ScrollRect>("ScrollView", pages.pageNameUI);
                pages.contentSizeFitter = Add<ContentSizeFitter>("Content", pages.scrollRect.gameObject);
                pages.pageDescription = Add<Text>("Description", pages.contentSizeFitter.gameObject);
                return header;
            };
            Prefabs["Prefab/Canvas/Footer_Simple"] = () =>
            {
                GameObject footer = Obj("Footer_Simple", null, typeof(Canvas), typeof(FooterManager));
                var manager = footer.GetComponent<FooterManager>();
                manager.moviereward_ballon_nextTime = Obj("moviereward_ballon_nextTime", footer);
                manager.moviereward_ballon_nextTimeText = Add<Text>("moviereward_ballon_nextTimeText", manager.moviereward_ballon_nextTime);
                return footer;
            };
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
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                Add<SystemTextManager>("SystemTextManager").targetText = Add<Text>("Text", Obj("Content", Obj("ScrollView", canvas, typeof(ScrollRect))));
                Bind(Add<Button>("Accept", canvas), canvas.AddComponent<ChangeSceneAsync>(), "LoadSceneAsync", "Top");
            };
        }
    }
}
