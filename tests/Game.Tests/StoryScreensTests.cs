// Story screens: the next chapter with its gauge and routes, gems for gauge and affection, the scenario
// album, my data and the interstitial ads between chapters, against the story server stand-in.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class StoryScreensTests : StoryUserHarness
    {
        public StoryScreensTests()
        {
            // The album's stage is a static, so it outlives each test instance and is cleared
            // here; otherwise a stage kept by an earlier test could decide which list the album
            // shows first in the next one.
            ScenarioAlbunManager.stage_static = null;
        }

        // The Story screen reached as from another screen: status known, next scenario started by ChangeSceneAsync.
        void ToStory()
        {
            Run("scene Story");
            // The status is fetched before any screen opens, because later steps read
            // `NBPTMainSystem.userStatus` (its coin count, for one) and the base constructor left
            // it null.
            PostAndWait("user/status");
            // Passing through the album makes the final move to Story a real scene change, with
            // Story as the screen being left to and the album as the one left from.
            Open("ScenarioAlbum");
            Open("Story");
        }

        [Fact]
        public void AChapterStartedWithEnoughGaugeGoesToMainAndItsFinishShowsTheRaisedAffection()
        {
            ToStory();
            // A fresh account has read nothing, so the first scenario is next, with a full gauge
            // of 5 and a cost of 1.
            Assert.Equal("The first meeting", Text("Canvas/StoryManager/nextStoryText"));
            Assert.Equal("5", Text("Canvas/StoryManager/RemainingStoryTicketsText"));
            Assert.Equal("1", Text("Canvas/StoryManager/UseStoryTicketsText"));

            Run("click Canvas/StartNextStory");
            StepUntil(() => Active == "Main", 3000);

            // The story player's end: Stopover finishes the scenario with the choice made and starts the next one.
            Run("set NBPTMainSystem.scenarioFinish_Post {\"scenarioID\":\"s1_01\",\"choice\":1,\"route\":1}");
            Run("set Stopover.nextScene Story");
            Run("scene Stopover");
            StepUntil(() => Active == "Story", 3000);
            Run("frames 5");

            // Starting the chapter cost one gauge point: 5 − 1 = 4.
            Assert.Equal(4, NBPTMainSystem.StoryGaugeGet());
            Assert.Equal("The way home", Text("Canvas/StoryManager/nextStoryText"));
            // The account started at 0 affection, and finishing with choice 1 on route 1 raised it
            // to 20.
            Assert.Equal("0", Text("IncreasedAffection(Clone)/beforeText"));
            Assert.Equal("20", Text("IncreasedAffection(Clone)/nowText"));
            Assert.Contains("20", Text("IncreasedAffection(Clone)/yourChoice"));
            Run("click IncreasedAffection(Clone)/Close");
            Assert.False(Shown("IncreasedAffection(Clone)"));
            // Closing the popup also clears this static flag, so the same rise is not shown again
            // when the screen is next entered.
            Assert.False(NBPTMainSystem.isShowAffectionPOP);
        }

        [Fact]
        public void TooLittleGaugeOpensTheReplenishPanelAndGemsRefillIt()
        {
            ToStory();
            // With 5 − 5 = 0 left, the gauge cannot pay the start's cost of 1.
            NBPTMainSystem.StoryGaugeDec(5);
            Run("click Canvas/StartNextStory");
            // The start is refused on the spot, so the panel opens and Active stays Story.
            StepUntil(() => Shown("Canvas/ReplenishCanvas"), 600);
            Assert.Equal("Story", Active);
            // On an empty gauge with 5 gems, all 5 points both fit and can be paid for, so even
            // the largest button is on.
            Assert.True(GameObject.Find("Canvas/ReplenishCanvas/Gauge5").GetComponent<Button>().interactable);

            Run("click Canvas/ReplenishCanvas/Gauge2");
            // The purchase waits on the YESNO dialog; only YES goes on to the server.
            Answer("YESNO", "YES");
            StepUntil(() => NBPTMainSystem.StoryGaugeGet() == 2, 3000);
            Run("frames 5");

            // Two points cost two gems, 5 − 2 = 3, and the client's status and the server's record
            // agree.
            Assert.Equal(3, NBPTMainSystem.userStatus.coin);
            Assert.Equal(3, (int)User["coin"]);
            Assert.Equal("2", Text("Canvas/StoryManager/RemainingStoryTicketsText"));
            // The gauge mask shows the fill as a fraction: 2 / 5 = 0.4, checked to 3 decimals.
            Assert.Equal(0.4f, Object.FindObjectOfType<StoryManager>().StoryGauge_GaugeMaskScript.value, 3);
            // Buttons re-enabled by coins and room: 3 more fit the gauge, and 3 gems are left.
            var buttons = Enumerable.Range(1, 5).Select(i => GameObject.Find("Canvas/ReplenishCanvas/Gauge" + i).GetComponent<Button>().interactable);
            Assert.Equal(new[] { true, true, true, false, false }, buttons);

            // A gauge of 2 now covers the cost of 1, so the same button goes straight to Main.
            Run("click Canvas/StartNextStory");
            StepUntil(() => Active == "Main", 3000);
        }

        [Fact]
        public void ReplenishStoryGaugeRefusesTooFewGemsAFullGaugeAndNo()
        {
            ToStory();
            // The panel is opened first so that a `ReplenishManager` exists to be found; at this
            // point the gauge is still full.
            Run("call StoryManager.PurchaseOrReplenish 0");
            var replenish = Object.FindObjectOfType<ReplenishManager>();

            // Full gauge: nothing asked, nothing spent.
            replenish.ReplenishStoryGauge(1);
            Run("frames 5");
            Assert.False(FileManager.myDialog.GetShowDialog());

            NBPTMainSystem.StoryGaugeDec(5);
            // On an empty gauge, 6 points exceed the room of 5, so again no dialog appears.
            replenish.ReplenishStoryGauge(6);
            Run("frames 5");
            Assert.False(FileManager.myDialog.GetShowDialog());

            replenish.ReplenishStoryGauge(1);
            Answer("YESNO", "NO");
            Run("frames 20");
            // Answering NO leaves both the gauge and the server's gems as they were.
            Assert.Equal(0, NBPTMainSystem.StoryGaugeGet());
            Assert.Equal(5, (int)User["coin"]);
        }

        [Fact]
        public void WithTooFewPointsTheRouteSelectOffersGemsForAffectionAndThenTheRoute()
        {
            // With s1_01 already read, the next scenario is s1_02, which has two routes.
            Read("s1_01");
            ToStory();
            Assert.Equal("The way home", Text("Canvas/StoryManager/nextStoryText"));

            // A second route exists: the route select comes first, remembering the Story screen.
            Run("click Canvas/StartNextStory");
            StepUntil(() => Active == "StorySelectRoute", 3000);
            // The route select holds Story as the screen to go back to.
            Assert.Equal(new[] { "Story" }, ChangeSceneAsync.returnSceneName);
            // The account has 10 points: the happy route's 30 is not met, so it is hidden and its
            // replenish button shown, while the normal route needs 0 and is open.
            Assert.Equal("30", Text("Canvas/StoryManager/requiredValueHappyText"));
            Assert.Equal("0", Text("Canvas/StoryManager/requiredValueNormalText"));
            Assert.Equal("10", Text("Canvas/StoryManager/currentValueText"));
            Assert.False(Shown("Canvas/HappyRoute"));
            Assert.True(Shown("Canvas/ReplenishHappy"));
            Assert.True(Shown("Canvas/NormalRoute"));
            Assert.False(Shown("Canvas/ReplenishNormal"));

            // Affection with gems: only what the happy route still lacks (20 points: one gem of 100) is offered.
            Run("click Canvas/ReplenishHappy");
            // The affection limit taken over is the happy route's requirement of 30.
            Assert.Equal(30, ReplenishManager.limitAffection);
            var offered = Enumerable.Range(1, 5).Select(i => GameObject.Find("Canvas/ReplenishCanvas/Affection" + i).GetComponent<Button>().interactable);
            Assert.Equal(new[] { true, false, false, false, false }, offered);
            Run("click Canvas/ReplenishCanvas/Affection1");
            Answer("YESNO", "YES");
            StepUntil(() => Shown("IncreasedAffection(Clone)"), 3000);
            Run("frames 2");
            // One gem adds 100 points, 10 + 100 = 110, more than the 30 needed.
            Assert.Equal("10", Text("IncreasedAffection(Clone)/beforeText"));
            Assert.Equal("110", Text("IncreasedAffection(Clone)/nowText"));
            Run("click IncreasedAffection(Clone)/Close");
            StepUntil(() => !Shown("Canvas/ReplenishCanvas"), 600);

            // The single gem spent leaves 5 − 1 = 4 on the server, and the points are stored there
            // too.
            Assert.Equal(4, (int)User["coin"]);
            Assert.Equal(110, (int)User["stories"]["story_1"]["currentStoryPoint"]);
            Run("click Canvas/HappyRoute");
            StepUntil(() => Active == "Main", 3000);
            // The happy route is recorded as choice 2, where the normal route gives 1.
            Assert.Equal(2, NBPTMainSystem.scenarioStart.routeChoice);
        }

        [Fact]
        public void WithNoGemsTheGemShopOpensInstead()
        {
            ToStory();
            NBPTMainSystem.StoryGaugeDec(5);
            // The empty gauge and zero gems together leave no gauge points to buy, so the gem shop
            // opens in place of the replenish panel.
            NBPTMainSystem.userStatus.coin = 0;
            Run("click Canvas/StartNextStory");
            StepUntil(() => Shown("Canvas/PurchaseGemsCanvas"), 600);
            Assert.False(Shown("Canvas/ReplenishCanvas"));
            Assert.Equal(PurchaseManager.Type.Affection, PurchaseManager.type);
        }

        [Fact]
        public void StorySelectEndStartsTheChosenBranch()
        {
            Read("s1_01");
            Read("s1_02");
            Run("scene Story");
            PostAndWait("user/status");
            Open("ScenarioAlbum");
            // Two next scenarios: ChangeSceneAsync reroutes to the branch choice.
            Run("call ChangeSceneAsync.LoadSceneAsync Story");
            // `sceneCount == 1` waits until the scene being left has unloaded, not just until the
            // branch screen is active.
            StepUntil(() => Active == "StorySelectEnd" && SceneManager.sceneCount == 1, 3000);
            // The happy end needs 40 points, which the account lacks, so only the normal end can
            // be chosen.
            Assert.Equal("40", Text("Canvas/StoryManager/requiredValueHappyText"));
            Assert.Equal("0", Text("Canvas/StoryManager/requiredValueNormalText"));
            Assert.False(Shown("Canvas/HappyRoute"));
            Assert.True(Shown("Canvas/NormalRoute"));

            Run("click Canvas/NormalRoute");
            StepUntil(() => Active == "Main", 3000);
            Assert.Equal("An ordinary ending", NBPTMainSystem.scenarioStart.title);
            // Choosing the normal end starts s1_03b, and the server records it as the story's
            // current scenario.
            Assert.Equal("s1_03b", (string)User["stories"]["story_1"]["currentScenarioID"]);
            Assert.Equal(1, NBPTMainSystem.scenarioStart.routeChoice);
        }

        [Fact]
        public void TheAlbumReplaysAReadScenarioAndKeepsItsListOnReturn()
        {
            Read("s1_01");
            Run("scene Story");
            Open("ScenarioAlbum");
            var rows = GameObject.Find("Canvas/ScrollView/Content").transform;
            // Four stage rows: the prologue's stage and three chapters of the two stories.
            Assert.Equal(4, rows.childCount);

            // The second row is a stage of the first story, holding s1_01 and s1_02.
            rows.GetChild(1).Find("Button").GetComponent<Button>().onClick.Invoke();
            // The stage list is replaced by that stage's two scenarios, and the wait lasts until
            // the first title is in place.
            StepUntil(() => rows.childCount == 2 && rows.GetChild(0).Find("Button/Text").GetComponent<Text>().text == "The first meeting", 3000);
            Button first = rows.GetChild(0).Find("Button").GetComponent<Button>();
            // Only the read scenario can be replayed; the unread one stays disabled.
            Assert.True(first.interactable);
            Assert.False(rows.GetChild(1).Find("Button").GetComponent<Button>().interactable);

            first.onClick.Invoke();
            StepUntil(() => Active == "Main", 3000);
            // The story player is told to come back to the album, not to Story.
            Assert.Equal("ScenarioAlbum", ADVManager.returnScene);
            Assert.Equal("The first meeting", NBPTMainSystem.scenarioStart.title);

            // Back from the story: the same stage's scenarios, without asking the server again.
            SceneManager.LoadScene("ScenarioAlbum");
            Run("frames 5");
            var shown = GameObject.Find("Canvas/ScrollView/Content").transform;
            Assert.Equal(new[] { "The first meeting", "The way home" },
                Enumerable.Range(0, shown.childCount).Select(i => shown.GetChild(i).Find("Button/Text").GetComponent<Text>().text));
        }

        [Fact]
        public void AlbumStagesOpenOnceClearedOrPartlyReadAndTheCharacterTabFilters()
        {
            Read("s1_01");
            Read("s1_02");
            Read("s2_01");
            Run("scene Story");
            Open("ScenarioAlbum");
            var rows = GameObject.Find("Canvas/ScrollView/Content").transform;
            // The prologue's stage is put first, then story_1's and story_2's stages.
            var stages = Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).Find("Button"))
                .Select(b => b.Find("Text").GetComponent<Text>().text + ":" + b.GetComponent<Button>().interactable).ToArray();
            // The first story's first chapter has been cleared (both scenarios read) and the
            // second story's first chapter is partly read, so both are open; the first story's
            // second chapter has nothing read and stays closed.
            Assert.Equal(new[] { "Prologue:False", "Chapter 1:True", "Chapter 2:False", "Chapter 1:True" }, stages);

            // The character tab: chara_1's story and the prologue only.
            Run("click Canvas/TAB2/NOW_CHARA");
            stages = Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).Find("Button"))
                .Select(b => b.Find("Text").GetComponent<Text>().text + ":" + b.GetComponent<Button>().interactable).ToArray();
            Assert.Equal(new[] { "Prologue:False", "Chapter 1:True", "Chapter 2:False" }, stages);
        }

        [Fact]
        public void MyDataShowsNameIdAndTheFirstCharactersProgress()
        {
            Read("s1_01");
            // The name is saved on the server before the status is fetched, so the screen can show
            // it.
            Call("user/name/save", token, "firstName", "Ren", "lastName", "Aoi");
            Run("scene Story");
            PostAndWait("user/status");
            // "MyDate" is the scene's name as it stands.
            Open("MyDate");
            Assert.Equal("Ren Aoi", Text("Canvas/MyDataManager/userNameText"));
            Assert.Equal(User["userID"].ToString(), Text("Canvas/MyDataManager/idText"));
            // The first character's line reflects only s1_01 being read, with its 10 points of
            // affection.
            Assert.Equal("Progress : 25%\nScenario : The first meeting\nAffection : 10\n", Text("Canvas/MyDataManager/charaTexts0"));
            Assert.Equal("Progress:0%\nScenario:\nAffection:0\n", Text("Canvas/MyDataManager/charaTexts1"));
        }

        [Fact]
        public void EverySecondChapterShowsAnAdWithTheAudioPausedMeanwhile()
        {
            Read("s1_01");
            ToStory();
            // These saved counters put this finish at the chapter where an ad is due; the counter
            // is expected to reset to 0 once the ad has shown.
            PlayerPrefs.SetInt("nbpt_story_interstitial_start", 1);
            PlayerPrefs.SetInt("nbpt_show_story_interstitial_count", 1);
            // Music is started so the test can see whether it is paused while the ad shows.
            AudioManager.Instance.PlayBGMStart("bgm_01", false, true, true);
            bool? playingWhileShown = null;
            System.Action shown = () => playingWhileShown = AudioManager.Instance.GetBGMisPlaying();
            // The handler records whether the music was playing at the moment the ad showed; the
            // event belongs to the type, so the handler is removed in `finally` to keep it out of
            // later tests.
            IronSourceEvents.onInterstitialAdShowSucceededEvent += shown;
            try
            {
                // Finishing s1_02 leaves two next scenarios, so Story reroutes to the branch
                // choice.
                NBPTMainSystem.scenarioFinish_Post = new NBPTMainSystem.ScenarioFinishPost { scenarioID = "s1_02", route = 1 };
                Stopover.nextScene = "Story";
                SceneManager.LoadScene("Stopover");
                StepUntil(() => Active == "StorySelectEnd", 3000);
                // The ad is shown after the branch screen appears, so a second wait catches the
                // event.
                StepUntil(() => playingWhileShown.HasValue, 60);
            }
            finally { IronSourceEvents.onInterstitialAdShowSucceededEvent -= shown; }

            // Music was stopped during the ad, resumed afterwards, the ad flag was cleared and the
            // counter was reset.
            Assert.False(playingWhileShown.Value);
            Assert.True(AudioManager.Instance.GetBGMisPlaying());
            Assert.False(ShowInterstitialScript.Instance.isShowInterstitial);
            Assert.Equal(0, PlayerPrefs.GetInt("nbpt_show_story_interstitial_count", -1));
        }
    }
}
