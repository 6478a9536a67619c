// The Player's table for the story screens: Story, StorySelectRoute and StorySelectEnd with the gem
// replenish panel and the gem shop panel (ScenesRooms), the affection pop-up prefab, ScenarioAlbum with its tabs and
// row prefab, and MyDate.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static void RegisterStory()
        {
            Prefabs["Prefab/Story/IncreasedAffection"] = () =>
            {
                GameObject pop = Obj("IncreasedAffection", null, typeof(Canvas));
                IncrasedAffectionManager manager = pop.AddComponent<IncrasedAffectionManager>();
                Bind(Add<Button>("Close", pop), manager, "DestroyObject", pop);
                return pop;
            };
            Prefabs["Prefab/ScenarioAlbum/scenario_frame"] = () =>
            {
                GameObject frame = Obj("scenario_frame");
                Add<Text>("Text", Obj("Button", frame, typeof(Image), typeof(Button)));
                return frame;
            };
            Scenes["Story"] = () => StoryScreen(StoryManager.SceneName.Story);
            Scenes["StorySelectRoute"] = () => StoryScreen(StoryManager.SceneName.StorySelectRoute);
            Scenes["StorySelectEnd"] = () => StoryScreen(StoryManager.SceneName.StorySelectEnd);
            Scenes["ScenarioAlbum"] = () =>
            {
                GameObject canvas = Obj("Canvas", null, typeof(Canvas));
                ScenarioAlbunManager album = Add<ScenarioAlbunManager>("ScenarioAlbunManager", canvas);
                album.changeSceneAsync = album.gameObject.AddComponent<ChangeSceneAsync>();
                album.TAB1 = Tabs(canvas, "TAB1", "LIST");
                album.TAB2 = Tabs(canvas, "TAB2", "ALL", "NOW_CHARA");
                album.scenarioScrollRect = Add<ScrollRect>("ScrollView", canvas);
                album.scenarioContent = Obj("Content", album.scenarioScrollRect.gameObject, typeof(ContentSizeFitter));
                album.scenario_frame_prefab = Resources.Load<GameObject>("Prefab/ScenarioAlbum/scenario_frame");
                album.returnStageButton = Bind(Add<Button>("ReturnStage", canvas), album, "InitScenarioList");
                album.POPUP_SelectRoute = Obj("POPUP_SelectRoute", canvas);
                album.happyRouteButton = Bind(Add<Button>("Happy", album.POPUP_SelectRoute), album, "SelectRouteDecide", 2);
                album.normalRouteButton = Bind(Add<Button>("Normal", album.POPUP_SelectRoute), album, "SelectRouteDecide", 1);
                album.POPUP_SelectRoute.SetActive(false);
            };
            Scenes["MyDate"] = () =>
            {
                MyDataManager myData = Add<MyDataManager>("MyDataManager", Obj("Canvas", null, typeof(Canvas)));
                myData.charaTexts = new Text[2];
            };
        }

        // A row of tab buttons named after the tabs.
        static TabManager Tabs(GameObject parent, string name, params string[] tabs)
        {
            TabManager manager = Add<TabManager>(name, parent);
            manager.tabs = new Button[tabs.Length];
            for (int i = 0; i < tabs.Length; i++) manager.tabs[i] = Add<Button>(tabs[i], manager.gameObject);
            return manager;
        }

        // One story screen: StoryManager with its role, the buttons bound as on each screen, the replenish panel and
        // the gem shop panel (both hidden until StoryManager opens one).
        static void StoryScreen(StoryManager.SceneName role)
        {
            GameObject affection = Resources.Load<GameObject>("Prefab/Story/IncreasedAffection");
            GameObject canvas = Obj("Canvas", null, typeof(Canvas));
            StoryManager story = Add<StoryManager>("StoryManager", canvas);
            story.sceneName = role;
            story.changeSceneAsync = story.gameObject.AddComponent<ChangeSceneAsync>();
            story.IncreasedAffection = affection;
            if (role == StoryManager.SceneName.Story)
                Bind(Add<Button>("StartNextStory", canvas), story, "StartNextStory");
            else
            {
                story.happyRouteButton = Bind(Add<Button>("HappyRoute", canvas), story, "StartNextStorySelectedRoute", 2);
                story.normalRouteButton = Bind(Add<Button>("NormalRoute", canvas), story, "StartNextStorySelectedRoute", 1);
                story.replenishWithGemsButton = Bind(Add<Button>("ReplenishHappy", canvas), story, "PurchaseOrReplenish", 2);
                story.replenishWithGemsButton_NORMAL = Bind(Add<Button>("ReplenishNormal", canvas), story, "PurchaseOrReplenish", 1);
            }

            GameObject panel = Obj("ReplenishCanvas", canvas, typeof(CanvasGroup));
            ReplenishManager replenish = panel.AddComponent<ReplenishManager>();
            replenish.storyManager = story;
            replenish.replenishCanvasGroup = panel.GetComponent<CanvasGroup>();
            replenish.parentObject = panel;
            replenish.IncreasedAffection = affection;
            replenish.replenishText = Add<Text>("Text", panel);
            replenish.replenishButtons = new Button[5];
            replenish.replenishAffectionButtons = new Button[5];
            for (int i = 0; i < 5; i++)
            {
                replenish.replenishButtons[i] = Bind(Add<Button>("Gauge" + (i + 1), panel), replenish, "ReplenishStoryGauge", i + 1);
                replenish.replenishAffectionButtons[i] = Bind(Add<Button>("Affection" + (i + 1), panel), replenish, "ReplenishAffection", i + 1);
            }
            panel.SetActive(false);
            story.ReplenishCanvas = panel;

            story.PurchaseGemsCanvas = GemShop("PurchaseGemsCanvas", canvas);
            story.PurchaseGemsCanvas.SetActive(false);
        }
    }
}
