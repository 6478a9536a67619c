// The Player's table for the profile and settings screens: ChangeName, NameInput (the kana pad with its
// candidate window), DateTransfer, Menu, Help and Config (the settings rows, one above the other so the pad moves
// between them, and the language tab).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void RegisterProfile()
        {
            Scenes["ChangeName"] = () =>
            {
                NameInput_InputField names = Add<NameInput_InputField>("NameInput_InputField", Obj("Canvas", null, typeof(Canvas)));
                names.lastNameInputField = Add<InputField>("LastName", names.gameObject);
                names.firstNameInputField = Add<InputField>("FirstName", names.gameObject);
                names.enterButton = Bind(Add<Button>("Enter", names.gameObject), names, "Decide");
            };
            Scenes["NameInput"] = () =>
            {
                GameObject panel = Obj("NameInput", Obj("Canvas", null, typeof(Canvas)), typeof(CanvasGroup), typeof(AlphaMotion));
                NameInput pad = panel.AddComponent<NameInput>();
                pad.nameinputalphamotion = panel.GetComponent<AlphaMotion>();
                pad.initname = "らんたん";
                pad.hiragana = new Text[15];
                pad.text = new Text[4];
                pad.underbar = new GameObject[4];
                pad.nameinputcursor = Add<NameInputCursor>("Cursor", panel);
                pad.nameinputcursor.moveposx = Steps(11, 80);
                pad.nameinputcursor.moveposy = Steps(5, -80);
                pad.selectname = Obj("SelectName", panel, typeof(CanvasGroup));
                pad.selectnametext = Add<Text>("Text", pad.selectname);
                pad.nameinputcursor2 = Add<NameInputCursor2>("Cursor2", pad.selectname);
                pad.nameinputcursor2.moveposx = Steps(13, 40);
                pad.nameinputcursor2.moveposy = Steps(5, -40);
                pad.selectname.SetActive(false);
            };
            Scenes["DateTransfer"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                DataTransferManager transfer = Add<DataTransferManager>("DataTransferManager", canvas);
                transfer.transferTexts = new Text[8];
                transfer.CreateCodeButton = Bind(Add<Button>("CreateCode", canvas), transfer, "ShowCreateCodeCanvas");
                transfer.ConfirmCodeButton = Bind(Add<Button>("ConfirmCode", canvas), transfer, "ShowConfirmCodeCanvas");
                transfer.CreateCodeCanvas = Obj("CreateCodeCanvas", canvas);
                transfer.CreateCodeInputField = Add<InputField>("Password", transfer.CreateCodeCanvas);
                transfer.CreateCodeInputFieldRetype = Add<InputField>("Retype", transfer.CreateCodeCanvas);
                Bind(Add<Button>("Decide", transfer.CreateCodeCanvas), transfer, "DecideCreateCode");
                transfer.ConfirmCodeCanvas = Obj("ConfirmCodeCanvas", canvas);
                transfer.ConfirmCodeInputField = Add<InputField>("Password", transfer.ConfirmCodeCanvas);
                Bind(Add<Button>("Decide", transfer.ConfirmCodeCanvas), transfer, "DecideConfirmCode");
                transfer.CreatedCodeCanvas = Obj("CreatedCodeCanvas", canvas);
                transfer.CreatedCodeText = Add<Text>("Code", transfer.CreatedCodeCanvas);
                transfer.CreatedCodePassWord = Add<Text>("Password", transfer.CreatedCodeCanvas);
                Bind(Add<Button>("Copy", transfer.CreatedCodeCanvas), transfer, "CodeCopyClipboard");
                Bind(Add<Button>("Close", transfer.CreatedCodeCanvas), transfer, "HideCreatedCode");
                transfer.CreateCodeCanvas.SetActive(false);
                transfer.ConfirmCodeCanvas.SetActive(false);
                transfer.CreatedCodeCanvas.SetActive(false);
            };
            Scenes["Menu"] = () =>
            {
                GameObject menu = Obj("Menu", Obj("Canvas", null, typeof(Canvas)), typeof(MenuScript), typeof(MailerRequest), typeof(WebPage));
                Bind(Add<Button>("Mail", menu), menu.GetComponent<MailerRequest>(), "OpenMailerFunc");
                Bind(Add<Button>("ClearCache", menu), menu.GetComponent<MenuScript>(), "ClearCache");
                Bind(Add<Button>("Inquiry", menu), menu.GetComponent<WebPage>(), "StartWebView");
            };
            Scenes["Help"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                HelpManager help = Add<HelpManager>("HelpManager", canvas);
                foreach (string topic in new[] { "story", "storyGauge", "affection", "gem", "useOfMaterials", "dataTransfer", "compatibleTerminal", "inquire", "privacyPolicy", "termsOfService" })
                {
                    Button button = Bind(Add<Button>(topic, help.gameObject), help, "SetPOPUPHelpText", topic);
                    Bind(button, help, "ShowHelpCanvas");
                    Set(help, topic, Add<Text>("Text", button.gameObject));
                }
                help.popUpObj = Obj("PopUp", canvas, typeof(CanvasGroup));
                help.helpCanvasScrollRect = Add<ScrollRect>("ScrollView", help.popUpObj);
                help.helpCanvasContent = Obj("Content", help.helpCanvasScrollRect.gameObject, typeof(ContentSizeFitter));
                help.popUpTitleText = Add<Text>("Title", help.helpCanvasContent);
                help.popUpText = Add<Text>("Text", help.helpCanvasContent);
                help.popUpText2 = Add<Text>("Text2", help.helpCanvasContent);
                help.bt_pop_layer = Obj("LinkLayer", help.popUpObj);
                help.bt_pop = Add<Button>("Link", help.bt_pop_layer);
                help.bt_pop_text = Add<Text>("Text", help.bt_pop.gameObject);
                Bind(Add<Button>("Close", help.popUpObj), help.popUpObj, "SetActive", false);
            };
            Scenes["Config"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                GameObject panel = Obj("Config", canvas, typeof(CanvasGroup), typeof(CommonUI), typeof(Config));
                Config config = panel.GetComponent<Config>();
                config.commonUI = panel.GetComponent<CommonUI>();
                GameObject leave = Obj("Leave", canvas, typeof(CommonUI));
                leave.GetComponent<CommonUI>().nextscene = "Menu";
                leave.SetActive(false);
                config.commonUI.cancelUI = new[] { leave };

                string[] bars = { "bgm", "se", "voice", "messageSpeed", "messageTransparent", "autoSpeed", "skipSpeed" };
                GameObject[] rows = new GameObject[bars.Length + 3];
                for (int i = 0; i < bars.Length; i++)
                {
                    ConfigBar bar = ConfigRow<ConfigBar>(panel, bars[i], i, rows);
                    Set(bar, bars[i], true);
                    bar.mybutontslider = bar.GetComponent<MyButtonSliderEvent>();
                }
                ConfigOnOff skip = ConfigRow<ConfigOnOff>(panel, "skipMode", bars.Length, rows);
                skip.isSkipMode = true;
                ConfigOnOff face = ConfigRow<ConfigOnOff>(panel, "faceWindow", bars.Length + 1, rows);
                face.isFaceWindow = true;
                foreach (ConfigOnOff onOff in new[] { skip, face })
                {
                    onOff.mybutontslider = onOff.GetComponent<MyButtonSliderEvent>();
                    foreach (bool isOn in new[] { true, false })
                    {
                        ChangeOnOffImage image = Obj(isOn ? "On" : "Off", onOff.gameObject, typeof(Image), typeof(ChangeOnOffImage)).GetComponent<ChangeOnOffImage>();
                        image.configonoff = onOff;
                        image.isOn = isOn;
                    }
                }
                ConfigSystemVoice voice = ConfigRow<ConfigSystemVoice>(panel, "systemVoice", bars.Length + 2, rows);
                voice.mybutontslider = voice.GetComponent<MyButtonSliderEvent>();
                Set(voice, "sprites", new Sprite[AudioManager.sysvoiceCharaMax + 1]);

                ChangeCur cursor = panel.AddComponent<ChangeCur>();
                cursor.inheritanceChangeCur = cursor;
                cursor._curobject = new GameObject[rows.Length];
                for (int i = 0; i < rows.Length; i++) cursor._curobject[i] = Obj("Cursor", rows[i]);
                cursor._onText = new GameObject[0];
                cursor._offText = new GameObject[0];
                Set(cursor, "setumei_image_sprites", new Sprite[rows.Length]);
                Set(panel.AddComponent<SetFocusButton>(), "focusButton", rows[0].GetComponent<Button>());

                // The language tab, reached with either shoulder button.
                GameObject language = Obj("Language", canvas);
                ConfigLanguageSelect select = language.AddComponent<ConfigLanguageSelect>();
                select.initialActivationHeaderObj = Obj("InitialHeader", language);
                LanguageButtons(select, language);
                Button back = Bind(Add<Button>("Settings", language), panel, "SetActive", true);
                Bind(back, language, "SetActive", false);
                language.SetActive(false);
                config.ChangeUI_L = language;
                config.ChangeUI_R = language;
            };
        }

        // n positions step apart, from 0.
        static int[] Steps(int n, int step)
        {
            int[] steps = new int[n];
            for (int i = 0; i < n; i++) steps[i] = i * step;
            return steps;
        }

        // A settings row: selectable, taking the pad's moves, placed below the previous row.
        static T ConfigRow<T>(GameObject panel, string name, int index, GameObject[] rows) where T : Component
        {
            GameObject row = Obj(name, panel, typeof(Image), typeof(Button), typeof(MyButtonSliderEvent), typeof(T));
            row.transform.localPosition = new Vector3(0f, -100f * index, 0f);
            rows[index] = row;
            return row.GetComponent<T>();
        }
    }
}
