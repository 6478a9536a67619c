// The Player's table for the card screens: decks ("DeckOrganization" with its deck select and card select),
// the gacha ("Gacha", "Gacha_Show"), fusion ("CardMix"), limit break ("LimitBreak") and selling ("Sold"). A base scene
// holds its manager and the group it leaves by; each select scene loaded on top holds its manager (outside the faded
// group, so its coroutines outlive the fade) with its role flag, the input list over the visible one (ByPassScrollView;
// both filled from the row of six cells, each with its vertical Scrollbar), the sort buttons, return, decide and the card pop-up.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        // The group shown (Panel) and the inactive one it changes to (Hide).
        static GameObject Groups(GameObject canvas, out CommonUI hide)
        {
            GameObject panel = Obj("Panel", canvas, typeof(CanvasGroup), typeof(CommonUI));
            hide = Add<CommonUI>("Hide", canvas);
            hide.gameObject.SetActive(false);
            return panel;
        }

        // The managers' groups.
        static GameObject CardGroups(Component manager, GameObject canvas, string showField, string hideField)
        {
            GameObject panel = Groups(canvas, out CommonUI hide);
            Set(manager, showField, panel.GetComponent<CommonUI>());
            Set(manager, hideField, hide);
            return panel;
        }

        // A manager with its role flag; plain for the base scenes and the deck select, which have no pop-up (a
        // placeholder one would carry a placeholder CharaListScrollViewManager).
        static T CardManager<T>(string flag, bool plain = false) where T : Component
        {
            T manager = plain ? PlainObject(typeof(T).Name, null, typeof(T)).GetComponent<T>() : Add<T>(typeof(T).Name);
            Set(manager, flag, true);
            return manager;
        }

        // A base scene: its manager loads the select scene on top and later leaves for "Chara" through the groups; its
        // return button goes back to the screen that opened it.
        static void CardBase<T>(string scene, string flag) where T : Component
        {
            GameObject panel = CardGroups(CardManager<T>(flag, true), Obj(scene, null, typeof(Canvas)), "commonUI_show", "commonUI_hide");
            CardReturn(panel, panel.transform.parent.Find("Hide").GetComponent<CommonUI>());
        }

        // The return button (hidden while no screen is recorded): hide's next scene becomes the recorded one, then the
        // groups change to it.
        static ReturnButtonScript CardReturn(GameObject panel, CommonUI hide)
        {
            ReturnButtonScript back = Add<ReturnButtonScript>("ReturnButton", panel);
            Bind(Bind(back.gameObject.AddComponent<Button>(), back, "ReturnScene", hide), panel.GetComponent<CommonUI>(), "ChangeUI", hide.gameObject);
            return back;
        }

        static ScrollRect CardScrollView(GameObject view)
        {
            ScrollRect scroll = view.AddComponent<ScrollRect>();
            scroll.content = (RectTransform)Obj("Content", view, typeof(ContentSizeFitter)).transform;
            scroll.verticalScrollbar = Add<Scrollbar>("Scrollbar", view);
            return scroll;
        }

        // The visible scroll view under Layer and its input copy under InputLayer, which mirrors onto it: [input, visible].
        static ScrollRect[] CardListPair(GameObject panel, string name, params Type[] inputComponents)
        {
            GameObject layer = Obj("Layer", panel), inputLayer = Obj("InputLayer", panel);
            ScrollRect view = CardScrollView(Obj(name, layer)), input = CardScrollView(PlainObject(name, inputLayer, inputComponents));
            ByPassScrollView bypass = input.gameObject.AddComponent<ByPassScrollView>();
            Set(bypass, "thisParentLayer", inputLayer);
            Set(bypass, "targetParentLayer", layer);
            Set(bypass, "targetScrollViewObj", view.gameObject);
            return new[] { input, view };
        }

        // The row of six card cells, a list's template (under templates).
        static GameObject CardRow(GameObject templates)
        {
            GameObject row = Obj("charaLine", templates, typeof(CanvasGroup));
            for (int i = 0; i < 6; i++) Part<Button>("Card" + i, row);
            return row;
        }

        // The card pop-up's panel (PopUp, inactive): the card's picture, its texts and the lock button.
        static void CardPopUpPanel(CardPOPUPManager popup, GameObject canvas)
        {
            GameObject panel = Obj("PopUp", canvas);
            panel.SetActive(false);
            Set(popup, "popUpObj", new[] { panel });
            Set(popup, "popUpImage", Add<Image>("Image", panel));
            foreach (string field in new[] { "popNameText", "popLvText", "popEXPText", "popVOText", "popGTText", "popBAText", "popDRText", "popTrustText", "popLimitBreakText" })
                Set(popup, field, Add<Text>(field, panel));
            Set(popup, "Lock", Part<Button>("Lock", panel));
        }

        static void CardPopUp(GameObject canvas, string managerField, Component manager)
        {
            CardPOPUPManager popup = PlainObject("CardPOPUPManager", canvas, typeof(CardPOPUPManager)).GetComponent<CardPOPUPManager>();
            CardPopUpPanel(popup, canvas);
            Set(popup, managerField, manager);
            Set(manager, "cardPOPUPManager", popup);
        }

        // A select scene's card list with the sort buttons (sort types 0-9, show types 0-8), return and the pop-up.
        static T CardSelect<T>(string scene, string flag, string popupField, out GameObject panel) where T : Component
        {
            T manager = CardManager<T>(flag);
            GameObject canvas = Obj(scene, null, typeof(Canvas));
            panel = CardGroups(manager, canvas, "commonUI_show", "commonUI_hide");
            ScrollRect[] lists = CardListPair(panel, "List");
            Set(manager, "thisContentObj", lists[0].content.gameObject);
            Set(manager, "targetContentObj", lists[1].content.gameObject);
            Set(manager, "charaListLinePrefab", CardRow(Templates(canvas)));
            GameObject sort = Obj("Sort", panel);
            Button[] sortTypes = new Button[10], showTypes = new Button[9];
            for (int i = 0; i < sortTypes.Length; i++) sortTypes[i] = Bind(Add<Button>("SortType" + i, sort), manager, "SetSortType", i);
            for (int i = 0; i < showTypes.Length; i++) showTypes[i] = Bind(Add<Button>("ShowType" + i, sort), manager, "SetShowType", i);
            Set(manager, "sort_type_interactable", sortTypes);
            Set(manager, "show_type_interactable", showTypes);
            Bind(Add<Button>("Apply", sort), manager, "Sort");
            Bind(Add<Button>("Cancel", sort), manager, "SortCancel");
            Set(manager, "upDownText", Add<Text>("Text", Bind(Add<Button>("UpDown", sort), manager, "ChangeUpDown", false).gameObject));
            Bind(Add<Button>("Return", panel), manager, "ReturnButton");
            CardPopUp(canvas, popupField, manager);
            return manager;
        }

        // The decide button, off until a card is picked.
        static Button CardDecide(GameObject panel, Component manager)
        {
            Button decide = Bind(Add<Button>("Decide", panel), manager, "DecideButton");
            decide.interactable = false;
            return decide;
        }

        static void RegisterCardScreens()
        {
            Scenes["DeckOrganization"] = () => CardBase<DeckManager>("DeckOrganization", "isDeckOrganization");
            Scenes["CardMix"] = () => CardBase<MixManager>("CardMix", "isCardMix");
            Scenes["LimitBreak"] = () => CardBase<LimitBreakManager>("LimitBreak", "isLimitBreak");
            Scenes["Sold"] = () => CardBase<CardSoldManager>("Sold", "isSold");

            // The nine decks' pages of four slots; the input pages pass their slots' events on (ChildrenAddBypassButtonEvent).
            Scenes["DeckOrganization_DeckSelect"] = () =>
            {
                DeckManager manager = CardManager<DeckManager>("isDeckOrganization_DeckSelect", true);
                GameObject panel = CardGroups(manager, Obj("DeckOrganization_DeckSelect", null, typeof(Canvas)), "commonUI_show", "commonUI_hide");
                ScrollRect[] decks = CardListPair(panel, "Decks", typeof(MyScroll));
                var buttons = new DeckManager.DeckButton[9];
                for (int i = 0; i < buttons.Length; i++)
                {
                    GameObject page = Obj("Deck" + i, decks[1].content.gameObject);
                    GameObject inputPage = Obj("Deck" + i, decks[0].content.gameObject, typeof(ChildrenAddBypassButtonEvent));
                    Set(inputPage.GetComponent<ChildrenAddBypassButtonEvent>(), "targetGameObject", page);
                    buttons[i] = new DeckManager.DeckButton();
                    for (int slot = 1; slot <= 4; slot++)
                    {
                        Set(buttons[i], "card_id" + slot, Part<Button>("card_id" + slot, page));
                        Obj("card_id" + slot, inputPage, typeof(Button));
                    }
                }
                Set(manager, "deckbutton", buttons);
                decks[0].vertical = decks[1].vertical = false;
                MyScroll scroll = decks[0].GetComponent<MyScroll>();
                Set(scroll, "max", (float)buttons.Length);
                Set(scroll, "Content", decks[0].content.gameObject);
                Set(scroll, "leftButton", Bind(Add<Button>("Left", panel), scroll, "DecNum"));
                Set(scroll, "rightButton", Bind(Add<Button>("Right", panel), scroll, "AddNum"));
                Set(manager, "myScroll", scroll);
                Bind(Add<Button>("Return", panel), manager, "ReturnButton");
            };
            Scenes["DeckOrganization_CardSelect"] = () => CardSelect<DeckManager>("DeckOrganization_CardSelect", "isDeckOrganization_CardSelect", "deckManager", out _);

            // The draw buttons: gacha 1, one or ten cards.
            Scenes["Gacha"] = () =>
            {
                GachaManager gacha = Add<GachaManager>("GachaManager");
                GameObject panel = CardGroups(gacha, Obj("Gacha", null, typeof(Canvas)), "show_CommonUI", "hide_CommonUI");
                foreach (int count in new[] { 1, 10 })
                    Bind(Bind(Bind(Add<Button>("Draw" + count, panel), gacha, "SetGachaID", 1), gacha, "SetPlayNum", count), gacha, "DoGacha");
            };
            // The spinning card, the illustration, the effect, the card's name, the result list and return (shown at the end).
            Scenes["Gacha_Show"] = () =>
            {
                GachaManager gacha = Add<GachaManager>("GachaManager");
                GameObject canvas = Obj("Gacha_Show", null, typeof(Canvas));
                GameObject card = Obj("Card", canvas, typeof(Image), typeof(CanvasGroup));
                Set(gacha, "CardObj", card);
                Set(gacha, "CardImage", card.GetComponent<Image>());
                Set(gacha, "CardCanvasGroup", card.GetComponent<CanvasGroup>());
                GameObject illust = Obj("Illust", canvas, typeof(Image), typeof(CanvasGroup));
                gacha.CardImage2 = illust.GetComponent<Image>();
                Set(gacha, "CardCanvasGroup2", illust.GetComponent<CanvasGroup>());
                Set(gacha, "sss_root", Add<Script_SpriteStudio_Root>("Effect", canvas));
                Set(gacha, "text", Add<Text>("Name", canvas));
                Text result = Add<Text>("Result", canvas);
                result.gameObject.SetActive(false);
                Set(gacha, "ResultText", result);
                Bind(Add<Button>("Skip", canvas), gacha, "ForceSkip");
                GameObject back = Bind(Add<Button>("Return", canvas), gacha, "ReturnScene").gameObject;
                back.SetActive(false);
                Set(gacha, "ButtonObj", back);
            };

            Scenes["CardMix_CardSelect"] = () => CardSelect<MixManager>("CardMix_CardSelect", "isCardMix_CardSelect", "mixManager", out _);
            Scenes["CardMix_MaterialSelect"] = () =>
            {
                MixManager mix = CardSelect<MixManager>("CardMix_MaterialSelect", "isCardMix_MaterialSelect", "mixManager", out GameObject panel);
                Set(mix, "baseCardImage", Add<Image>("BaseCard", panel));
                Set(mix, "LvText", Add<Text>("Lv", panel));
                Set(mix, "EXPText", Add<Text>("EXP", panel));
                Set(mix, "dicideButton", CardDecide(panel, mix));
            };
            Scenes["LimitBreak_CardSelect"] = () => CardSelect<LimitBreakManager>("LimitBreak_CardSelect", "isLimitBreak_CardSelect", "limitBreakManager", out _);
            Scenes["LimitBreak_MaterialSelect"] = () =>
            {
                LimitBreakManager limitBreak = CardSelect<LimitBreakManager>("LimitBreak_MaterialSelect", "isLimitBreak_MaterialSelect", "limitBreakManager", out GameObject panel);
                Set(limitBreak, "baseCardImage", Add<Image>("BaseCard", panel));
                Set(limitBreak, "LimitBreakText", Add<Text>("LimitBreak", panel));
                Set(limitBreak, "decideButton", CardDecide(panel, limitBreak));
            };
            Scenes["Sold_CardSelect"] = () =>
            {
                CardSoldManager sold = CardSelect<CardSoldManager>("Sold_CardSelect", "isSold_CardSelect", "cardSoldManager", out GameObject panel);
                Set(sold, "MoneyText", Add<Text>("Money", panel));
                Set(sold, "dicideButton", CardDecide(panel, sold));
            };
        }
    }
}
