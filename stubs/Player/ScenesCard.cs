// The Player's table for the card game's title ("Title2": TopController with its start button), its my-page
// ("Mypage": MypageController with the gacha button) and the chara list ("Chara": the card rows and the card pop-up).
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
