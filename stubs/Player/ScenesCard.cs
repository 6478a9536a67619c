// The Player's table for the card game's title ("Title2": TopController with its start button), its my-page
// ("Mypage": MypageController with the gacha button and the card screens' buttons) and the chara list ("Chara": the card rows and the card pop-up).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void RegisterCard()
        {
            Scenes["Title2"] = () =>
            {
                TopController top = Add<TopController>("TopController");
                Bind(Add<Button>("StartButton", Obj("Canvas", null, typeof(Canvas))), top, "ConstantList");
            };
            Scenes["Mypage"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                Bind(Add<Button>("GachaButton", canvas), Add<MypageController>("MypageController", canvas), "OnClickGachaSceneButton");
                // The card screens' buttons record this screen for their return button, then change to them.
                GameObject panel = Groups(canvas, out CommonUI hide);
                ReturnButtonScript back = CardReturn(panel, hide);
                foreach (string screen in new[] { "DeckOrganization", "CardMix", "LimitBreak", "Sold" })
                    Bind(Bind(Bind(Add<Button>(screen, panel), back, "SetReturnScene"), hide, "SetNextScene", screen), panel.GetComponent<CommonUI>(), "ChangeUI", hide.gameObject);
            };
            Scenes["Chara"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                CardPOPUPManager popup = Add<CardPOPUPManager>("CardPOPUPManager", canvas);
                CardPopUpPanel(popup, canvas);
                // The row of six cells, kept under an inactive holder as the list's template.
                GameObject row = Obj("charaLine", Templates(canvas));
                for (int i = 0; i < 6; i++) Obj("Card" + i, row, typeof(Image));
                CharaListScrollViewManager list = Add<CharaListScrollViewManager>("CharaList", canvas);
                Set(list, "charaListLinePrefab", row);
                Set(list, "cardPOPUPManager", popup);
                Set(popup, "charaListScrollViewManager", list);
            };
        }
    }
}
