// The Player's table for MyPage: the notices (InfoManager: list canvas with the update/bug tabs and the
// banner and plain row templates, detail view with "don't show again"), the present box (MailManager: tabs, row
// template with its item icon, receive all), the free coin fragment (FragmentManager: five fragment frames, the two
// pop-ups), MyPageManager and the login bonus button (ChangeSceneAsync); and the LoginBonus scene (LoginBonusManager: six coming days, the video pop-ups, the
// close button back to MyPage). Row templates sit under an inactive holder; the "!" marks and the fragment frames carry
// a Text label so that `show` lists the ones shown; the other Texts come as placeholders.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void RegisterMyPage()
        {
            Scenes["MyPage"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                GameObject templates = Templates(canvas);
                Add<MyPageManager>("MyPageManager", canvas);
                ChangeSceneAsync change = canvas.AddComponent<ChangeSceneAsync>();
                Bind(Bind(Add<Button>("LoginBonus", canvas), change, "LoadSceneAsync", "LoginBonus"), change, "SetReturnScene");
                Notices(canvas, templates);
                PresentBox(canvas, templates);
                Fragments(canvas);
            };
            Scenes["LoginBonus"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                LoginBonusManager bonus = Add<LoginBonusManager>("LoginBonusManager", canvas);
                bonus.sinceTomorrowLoginBonusImage = new Image[6];
                bonus.sinceTomorrowLoginBonusNumText = new Text[6];
                bonus.watchPOPObj = Obj("WatchPOP", canvas);
                bonus.getMore = Bind(Add<Button>("GetMore", bonus.watchPOPObj), bonus, "ShowAds");
                bonus.watchedPOPObj = Obj("WatchedPOP", canvas);
                bonus.rewardText = Add<Text>("RewardText", bonus.watchedPOPObj);
                bonus.rewardNumText = Add<Text>("RewardNumText", bonus.watchedPOPObj);
                bonus.watchedPOPObj.SetActive(false);
                Bind(Add<Button>("Close", canvas), canvas.AddComponent<ChangeSceneAsync>(), "LoadReturnSceneAsync");
            };
        }

        static void Notices(GameObject canvas, GameObject templates)
        {
            InfoManager info = Add<InfoManager>("InfoManager", canvas);
            info.infoSurprisedmark = Mark(Bind(Add<Button>("InfoButton", canvas), info, "ShowInfo").gameObject);
            info.newsCanvas = Obj("NewsCanvas", canvas, typeof(CanvasGroup));
            info.newsCanvas.SetActive(false);
            info.upDateSurprisedmark = Mark(Bind(Add<Button>("Update", info.newsCanvas), info, "ChangeCategoryUpdate").gameObject);
            info.bugSurprisedmark = Mark(Bind(Add<Button>("Bug", info.newsCanvas), info, "ChangeCategoryBug").gameObject);
            Bind(Add<Button>("Close", info.newsCanvas), info.newsCanvas, "SetActive", false);
            info.newsScrollRect = Add<ScrollRect>("ScrollView", info.newsCanvas);
            info.newsContent = Obj("Content", info.newsScrollRect.gameObject, typeof(ContentSizeFitter));
            info.banner_news_M_prefab = NewsRow(templates, "banner_news_M", true);
            info.banner_news_S_prefab = NewsRow(templates, "banner_news_S", false);
            info.newsViewCanvas = Obj("NewsViewCanvas", canvas, typeof(CanvasGroup));
            info.newsViewScrollRect = Add<ScrollRect>("ScrollView", info.newsViewCanvas);
            GameObject content = Obj("Content", info.newsViewScrollRect.gameObject, typeof(ContentSizeFitter));
            info.popUpTitleText = Add<Text>("Title", content);
            info.popUpText = Add<Text>("Text", content);
            info.popUpImageObj = Obj("Image", content, typeof(Image));
            info.dontDisplay = Add<Toggle>("DontDisplay", info.newsViewCanvas);
            info.dontDisplayText = Add<Text>("Label", info.dontDisplay.gameObject);
            Bind(Add<Button>("Close", info.newsViewCanvas), info, "ForceNewsViewClose");
        }

        // A notice row: the button itself, title, date, its "!" mark and, on the banner row, the banner image.
        static GameObject NewsRow(GameObject templates, string name, bool banner)
        {
            GameObject row = Obj(name, templates, typeof(Image), typeof(Button));
            Add<Text>("TitleText", row);
            Add<Text>("MainText", row);
            if (banner) Obj("banner", row, typeof(Image));
            Mark(row).name = "icon_ surprisedmark";
            return row;
        }

        static GameObject Mark(GameObject parent)
        {
            Text mark = Add<Text>("Mark", parent);
            mark.text = "!";
            return mark.gameObject;
        }

        static void PresentBox(GameObject canvas, GameObject templates)
        {
            MailManager mail = Add<MailManager>("MailManager", canvas);
            mail.surprisedmark = Mark(Bind(Add<Button>("MailButton", canvas), mail, "ShowMail").gameObject);
            mail.mailCanvas = Obj("MailCanvas", canvas, typeof(CanvasGroup));
            mail.popupSurprisedmark = Mark(Bind(Add<Button>("Unreceived", mail.mailCanvas), mail, "ChangeStatus", 1).gameObject);
            Bind(Add<Button>("Received", mail.mailCanvas), mail, "ChangeStatus", 0);
            Bind(Add<Button>("Close", mail.mailCanvas), mail.mailCanvas, "SetActive", false);
            mail.mailScrollRect = Add<ScrollRect>("ScrollView", mail.mailCanvas);
            mail.mailContent = Obj("Content", mail.mailScrollRect.gameObject, typeof(ContentSizeFitter));
            mail.receiveAll = Bind(Add<Button>("ReceiveAll", mail.mailCanvas), mail, "ReceiveAll");
            mail.historyText = Add<Text>("History", mail.mailCanvas);
            mail.noUnreceivedText = Add<Text>("NoUnreceived", mail.mailCanvas);
            GameObject row = Obj("mail_item_S", templates);
            Add<Text>("TitleText", row);
            Add<Text>("DescriptionText", row);
            Obj("Item_Icon", row, typeof(Image), typeof(SpriteAtlasManager)).SetActive(false);
            Add<Button>("button_sub_SS", row);
            mail.mail_item_S_prefab = row;
        }

        static void Fragments(GameObject canvas)
        {
            FragmentManager fragment = Add<FragmentManager>("FragmentManager", canvas);
            fragment.watchButton = Bind(Add<Button>("Watch", fragment.gameObject), fragment, "ShowAds");
            fragment.timeFrame = Obj("TimeFrame", fragment.gameObject);
            fragment.timeFrameText = Add<Text>("Text", fragment.timeFrame);
            fragment.popUpObject_SS = FragmentPopUp(canvas, "PopUp_SS");
            fragment.popUpObject_L = FragmentPopUp(canvas, "PopUp_L");
            fragment.FragmentObjects = new GameObject[5];
            fragment.POPUPFragmentObjects = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                fragment.FragmentObjects[i] = Add<Text>("Fragment" + i, fragment.gameObject).gameObject;
                fragment.POPUPFragmentObjects[i] = Add<Text>("Fragment" + i, fragment.popUpObject_SS).gameObject;
                fragment.FragmentObjects[i].GetComponent<Text>().text = fragment.POPUPFragmentObjects[i].GetComponent<Text>().text = i + "/5";
            }
            fragment.LeftText = Add<Text>("LeftText", fragment.popUpObject_L);
            fragment.RightText = Add<Text>("RightText", fragment.popUpObject_L);
        }

        static GameObject FragmentPopUp(GameObject canvas, string name)
        {
            GameObject popUp = Obj(name, canvas);
            Bind(Add<Button>("Close", popUp), popUp, "SetActive", false);
            popUp.SetActive(false);
            return popUp;
        }
    }
}
