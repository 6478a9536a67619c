// The Player's table for the lives ("Live" with its additive "Live_Select", "Live_GettingReady", "Live_CardSelect",
// then "Live_Main" and "Live_Result": LiveManager with its role flag), the offline live ("Live_Start" and "LiveResult")
// and the training ("Training" with "Training_Select", "Training_DeckSelect", "Training_CardSelect", then
// "Training_Main": TrainingManager). Each screen's root carries the manager; its content sits in the shown CommonUI
// group, which fades to the hidden one (holding the next scene where the screen leaves by it).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        // The scene's root with the manager in its role, its shown group (returned) and hidden group.
        private static GameObject LiveScreen<T>(string scene, string flag, out T manager, string next = "") where T : Component
        {
            GameObject root = Obj(scene, null, typeof(Canvas));
            manager = root.AddComponent<T>();
            if (flag != null) Set(manager, flag, true);
            GameObject show = Obj("Show", root, typeof(CanvasGroup), typeof(CommonUI)), hide = Obj("Hide", root, typeof(CanvasGroup), typeof(CommonUI));
            hide.SetActive(false);
            hide.GetComponent<CommonUI>().nextscene = next;
            if (manager is LiveManager || manager is TrainingManager)
            {
                Set(manager, "commonUI_show", show.GetComponent<CommonUI>());
                Set(manager, "commonUI_hide", hide.GetComponent<CommonUI>());
                // The card pop-up; the chara list it refreshes after a lock is not on these screens (an inactive one).
                CardPOPUPManager popup = Add<CardPOPUPManager>("CardPOPUPManager", root);
                GameObject charaList = Obj("CharaList", root);
                charaList.SetActive(false);
                Set(popup, "charaListScrollViewManager", charaList.AddComponent<CharaListScrollViewManager>());
                Set(manager, "cardPOPUPManager", popup);
            }
            return show;
        }

        // A button of the shown group that changes to the hidden one (which loads its next scene).
        private static Button LiveLeave(GameObject show, string name)
        {
            return Bind(Part<Button>(name, show), show.GetComponent<CommonUI>(), "ChangeUI", show.transform.parent.Find("Hide").gameObject);
        }

        // The horizontal MyScroll with its arrows; count = the items (the Inspector's max).
        private static MyScroll LiveScroll(Component manager, GameObject parent, float count)
        {
            GameObject go = Obj("Scroll", parent, typeof(ScrollRect));
            go.GetComponent<ScrollRect>().vertical = false;
            MyScroll scroll = go.AddComponent<MyScroll>();
            Set(scroll, "max", count);
            Set(scroll, "leftButton", Bind(Add<Button>("Left", parent), scroll, "DecNum"));
            Set(scroll, "rightButton", Bind(Add<Button>("Right", parent), scroll, "AddNum"));
            if (manager != null) Set(manager, "myScroll", scroll);
            return scroll;
        }

        // A stage list: the pointer copies under the scroll, the shown copies beside it, the stage button template.
        private static void LiveStages(Component manager, GameObject show)
        {
            Set(manager, "thisContentObj", Obj("ThisContent", LiveScroll(manager, show, 1).gameObject));
            Set(manager, "targetContentObj", Obj("TargetContent", show));
            GameObject stage = Obj("Stage", Templates(manager.gameObject), typeof(CanvasGroup));
            Obj("Text", Obj("Button", stage, typeof(Image), typeof(Button)), typeof(Text));
            Set(manager, "stageSelectButtonPrefab", stage);
        }

        // The decks' scroll and the four slot buttons of each of the nine decks.
        private static void LiveDecks<TDeck>(Component manager, GameObject show) where TDeck : new()
        {
            LiveScroll(manager, show, 9);
            var decks = System.Array.CreateInstance(typeof(TDeck), 9);
            for (int j = 0; j < 9; j++)
            {
                var deck = new TDeck();
                GameObject row = Obj("Deck" + j, show);
                for (int n = 1; n <= 4; n++) Set(deck, "card_id" + n, Part<Button>("Card" + n, row));
                decks.SetValue(deck, j);
            }
            Set(manager, "deckbutton", decks);
            Set(manager, "dicideButton", Bind(Part<Button>("DecideButton", show), manager, "DecideButton"));
            Bind(Add<Button>("ReturnButton", show), manager, "ReturnButton");
        }

        // The card list: its contents, the row of six cells as the template, the sort buttons.
        private static void LiveCards(Component manager, GameObject show)
        {
            Set(manager, "thisContentObj", Obj("ThisContent", show));
            Set(manager, "targetContentObj", Obj("TargetContent", show));
            Set(manager, "charaListLinePrefab", CardRow(Templates(manager.gameObject)));
            Set(manager, "sort_type_interactable", new Button[10]);
            Set(manager, "show_type_interactable", new Button[9]);
            Bind(Add<Button>("ReturnButton", show), manager, "ReturnButton");
        }

        static void RegisterLive()
        {
            Scenes["Live"] = () => LiveScreen("Live", "isLive", out LiveManager _);
            Scenes["Live_Select"] = () => LiveStages(LiveManaged<LiveManager>("Live_Select", "isLive_Select", out GameObject show), show);
            Scenes["Live_GettingReady"] = () =>
            {
                LiveManager manager = LiveManaged<LiveManager>("Live_GettingReady", "isLive_GettingReady", out GameObject show);
                LiveDecks<LiveManager.DeckButton>(manager, show);
                foreach (int boost in new[] { 1, 3, 5, 8, 10 }) Bind(Add<Button>("Boost" + boost, show), manager, "SetBoost", boost);
            };
            Scenes["Live_CardSelect"] = () => LiveCards(LiveManaged<LiveManager>("Live_CardSelect", "isLive_CardSelect", out GameObject show), show);
            Scenes["Live_Main"] = () =>
            {
                LiveManager manager = LiveManaged<LiveManager>("Live_Main", "isLive_Main", out GameObject show, "Live_Result");
                Set(manager, "EndButton", LiveLeave(show, "EndButton").gameObject);
            };
            Scenes["Live_Result"] = () =>
            {
                LiveManager manager = LiveManaged<LiveManager>("Live_Result", "isLive_Result", out GameObject show, "Live");
                // The drop slots start hidden; each drop shows its own.
                for (int i = 1; i <= 4; i++)
                {
                    Image item = Add<Image>("Item" + i, show);
                    item.gameObject.SetActive(false);
                    Set(manager, "item0" + i + "Image", item);
                }
                Bind(Add<Button>("NextButton", show), manager, "NextCall");
                LiveLeave(show, "ReturnButton");
            };
            // The offline live: the start screen (live name, clear line, total, the deck scroll, boost) and its result.
            Scenes["Live_Start"] = () =>
            {
                GameObject show = LiveScreen("Live_Start", null, out _LiveManager manager, "LiveResult");
                Add<Text>("LiveName", show).gameObject.AddComponent<LiveSampleScript>();
                Set(LiveScroll(manager, show, 9), "liveManager", manager);
                foreach (int boost in new[] { 1, 2, 3 }) Bind(Add<Button>("Boost" + boost, show), manager, "SetBoost", boost);
                Bind(LiveLeave(show, "StartButton"), manager, "Result");
            };
            Scenes["LiveResult"] = () =>
            {
                GameObject show = LiveScreen("LiveResult", null, out LiveResult result, "Live_Start");
                Add<Text>("LiveName", show).gameObject.AddComponent<LiveSampleScript>();
                Set(result, "EndButton", LiveLeave(show, "EndButton").gameObject);
            };
            Scenes["Training"] = () => LiveScreen("Training", "isTraining", out TrainingManager _);
            Scenes["Training_Select"] = () => LiveStages(LiveManaged<TrainingManager>("Training_Select", "isTraining_Select", out GameObject show), show);
            Scenes["Training_DeckSelect"] = () => LiveDecks<TrainingManager.DeckButton>(LiveManaged<TrainingManager>("Training_DeckSelect", "isTraining_DeckSelect", out GameObject show), show);
            Scenes["Training_CardSelect"] = () => LiveCards(LiveManaged<TrainingManager>("Training_CardSelect", "isTraining_CardSelect", out GameObject show), show);
            Scenes["Training_Main"] = () =>
            {
                TrainingManager manager = LiveManaged<TrainingManager>("Training_Main", "isTraining_Main", out GameObject show);
                Bind(Add<Button>("NextButton", show), manager, "NextCall");
            };
        }

        // LiveScreen returning the manager.
        private static T LiveManaged<T>(string scene, string flag, out GameObject show, string next = "") where T : Component
        {
            show = LiveScreen(scene, flag, out T manager, next);
            return manager;
        }
    }
}
