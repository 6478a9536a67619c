// Moving between screens: ChangeSceneAsync with the data fetched first, the hand-off scene Stopover, the persistent
// header and footer and the localised images.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class ScreensTests : StoryUserHarness
    {
        // Boots with a registered account (as after the first start) and records the story urls the game posts.
        public ScreensTests()
        {
            // Recording starts before the boot reaches LanguageSelect, so every story request
            // after it is seen.
            RecordStoryRequests();
            StepUntil(() => Active == "LanguageSelect");
        }

        List<string> Requests()
        {
            // Drains the record, so each assertion sees only the requests since the last call.
            var list = StoryRequests.ToList();
            StoryRequests.Clear();
            return list;
        }

        static ChangeSceneAsync Changer => UnityEngine.Object.FindObjectOfType<ChangeSceneAsync>();

        // What Loading does before Top: the user's status.
        void FetchStatus()
        {
            Post("user/status", MyWebRequest.ErrorDialogType.YESNO);
            StepUntil(() => Posted.HasValue);
            // The status request is drained so the tests count only what follows.
            Requests();
        }

        // Waits until a change of screen has ended on the scene.
        void Reach(string scene)
        {
            // A change counts as ended only once the flag is off and a single scene is loaded;
            // 1200 steps at most.
            StepUntil(() => Active == scene && !ChangeSceneAsync.isProcessing && SceneManager.sceneCount == 1, 1200);
        }

        [Fact]
        public void ScreensAreReachedWithTheirDataFetchedFirst()
        {
            Run("scene Top");
            Click("Canvas/Start");
            // Input is off while the change runs and back on at arrival.
            Assert.False(NBPTMainSystem.eventSystemObj.activeSelf);
            Reach("MyPage");
            Assert.True(NBPTMainSystem.eventSystemObj.activeSelf);
            // These four are fetched, in this order, before MyPage is shown.
            Assert.Equal(new[] { "user/status", "info/get", "banner/get", "user/present/get" }, Requests());
            Assert.Equal(2, NBPTMainSystem.infoGet.info.Count);
            Assert.Equal("Welcome gift", NBPTMainSystem.presentGet.presents[0].presentDescription);

            Run("scene Top");
            Run("call ChangeSceneAsync.LoadSceneAsync ScenarioAlbum");
            Reach("ScenarioAlbum");
            // Only the first two are checked; more requests may follow them.
            Assert.Equal(new[] { "user/story/get", "user/storystatus/get" }, Requests().Take(2));

            Run("call ChangeSceneAsync.LoadSceneAsync Story");
            Reach("Story");
            Assert.Equal("user/scenario/start", Requests()[0]);
            // Reaching Story starts the scenario on the server, which moves the story's current
            // scenario.
            Assert.Equal("s1_01", (string)User["stories"]["story_1"]["currentScenarioID"]);
            Assert.Equal("The first meeting", NBPTMainSystem.scenarioStart.title);
        }

        [Fact]
        public void StoryWithTwoNextScenariosGoesToTheEndSelectAndAnUnfinishedPrologueToMain()
        {
            FetchStatus();
            Run("scene Top");
            // Two next scenarios instead of one: Story becomes StorySelectEnd, with no request at
            // all.
            NBPTMainSystem.userStatus.scenarioStatus[0].nextScenarios = new[] { new NBPTMainSystem.NextScenario { scenarioID = "s1_03a" }, new NBPTMainSystem.NextScenario { scenarioID = "s1_03b" } };
            Changer.LoadSceneAsync("Story");
            Reach("StorySelectEnd");
            Assert.Empty(Requests());

            // Going to Top with the prologue not yet read starts it (once, though two entries name it) and plays it in
            // Main instead.
            var status = NBPTMainSystem.userStatus;
            // The prologue entry is doubled to show its start is posted only once.
            status.scenarioStatus = status.scenarioStatus.Concat(status.scenarioStatus.Where(s => s.storyID == "prologue_story_1")).ToArray();
            Changer.LoadSceneAsync("Top");
            Reach("Main");
            Assert.Equal(new[] { "user/scenario/start" }, Requests());
            Assert.Equal("prologue_01", (string)User["stories"]["prologue_story_1"]["currentScenarioID"]);
            Assert.True(NBPTMainSystem.isPrologue);
            Assert.Equal(1, NBPTMainSystem.scenarioStart.routeChoice);
        }

        [Fact]
        public void TheBackStackReturnsToTheScreenLeft()
        {
            PlayerPrefs.SetInt("nbpt_prologue", 1);
            Run("scene Top");
            Changer.LoadSceneAsync("ScenarioAlbum");
            // Pushed after the load call, it still records Top, the screen being left.
            Changer.SetReturnScene();
            Reach("ScenarioAlbum");
            Assert.Equal(new[] { "Top" }, ChangeSceneAsync.returnSceneName);

            // Asking for the screen shown loads nothing, and SetReturnScene then pushes nothing.
            Changer.LoadSceneAsync("ScenarioAlbum");
            Changer.SetReturnScene();
            Assert.Equal(new[] { "Top" }, ChangeSceneAsync.returnSceneName);

            Changer.LoadReturnSceneAsync();
            Reach("Top");
            Assert.Empty(ChangeSceneAsync.returnSceneName);

            // The shown screen on top of the stack is dropped when asked for again.
            ChangeSceneAsync.returnSceneName.AddRange(new[] { "MyPage", "Top" });
            Changer.LoadSceneAsync("Top");
            Assert.Equal(new[] { "MyPage" }, ChangeSceneAsync.returnSceneName);
            Changer.ResetReturnScene();
            Assert.Empty(ChangeSceneAsync.returnSceneName);
        }

        [Fact]
        public void ASecondChangeIsRefusedWhileOneRuns()
        {
            Run("scene Top");
            ChangeSceneAsync.returnSceneName.Add("ScenarioAlbum");
            // Three calls in one frame: only the first runs; the other two are refused, so the
            // return stack keeps ScenarioAlbum.
            Changer.LoadSceneAsync("MyPage");
            Changer.LoadSceneAsync("ScenarioAlbum");
            Changer.LoadReturnSceneAsync();
            Reach("MyPage");
            Assert.DoesNotContain("user/story/get", Requests());
            Assert.Equal(new[] { "ScenarioAlbum" }, ChangeSceneAsync.returnSceneName);
        }

        [Fact]
        public void StopoverToMyPageWithALoginBonusDueGoesToLoginBonus()
        {
            Stopover.nextScene = "MyPage";
            Run("scene Stopover");
            Reach("LoginBonus");
            // With a bonus due, the bonus is fetched, added and received as a present before the
            // status refresh.
            Assert.Equal(new[] { "info/get", "banner/get", "user/present/get", "user/loginbonus/get", "user/loginbonus/add", "user/present/use", "user/status" }, Requests().Take(7));
            Assert.Equal(1, (int)User["loginBonusDay"]);
            // Worked: 5 gems held at start plus 1 from the day-one bonus gives 6.
            Assert.Equal(5 + 1, (int)User["coin"]);
            // MyPage is pushed so LoginBonus can return to it.
            Assert.Equal(new[] { "MyPage" }, ChangeSceneAsync.returnSceneName);
            Assert.Equal(6, NBPTMainSystem.userStatus.coin);

            // Received today: the next stop goes on to MyPage.
            Stopover.nextScene = "MyPage";
            Run("scene Stopover");
            Reach("MyPage");
            Assert.Equal(new[] { "info/get", "banner/get", "user/present/get", "user/status" }, Requests().Take(4));
        }

        [Fact]
        public void StopoverAfterAChapterStartsTheNextOrEndsTheStory()
        {
            FetchStatus();
            NBPTMainSystem.selectCharaNumber = 1;
            Run("scene Top");
            Changer.LoadSceneAsync("Story");
            Reach("Story");
            Requests();
            // The gauge before the finish, to show one ticket is spent by it.
            int gauge = NBPTMainSystem.StoryGaugeGet();

            // The only chapter of story_2 finished: no next scenario, so MyPage with the end pop-up.
            NBPTMainSystem.scenarioFinish_Post = new NBPTMainSystem.ScenarioFinishPost { scenarioID = "s2_01", route = 1 };
            Stopover.nextScene = "Story";
            Run("scene Stopover");
            Reach("MyPage");
            Assert.Equal(new[] { "user/scenario/finish", "user/status" }, Requests().Take(2));
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.theStoryGreetedTheEnding), WaitDialog("OK", 600));
            Assert.Equal(gauge - 1, NBPTMainSystem.StoryGaugeGet());
            // Finishing the story's only chapter gives 10 story points.
            Assert.Equal(10, (int)User["stories"]["story_2"]["currentStoryPoint"]);

            // One next scenario: it is started and Story shown again.
            NBPTMainSystem.scenarioFinish_Post = new NBPTMainSystem.ScenarioFinishPost { scenarioID = "s1_01", route = 1, choice = 1 };
            Stopover.nextScene = "Story";
            Run("scene Stopover");
            Reach("Story");
            Assert.Equal(new[] { "user/scenario/finish", "user/scenario/start", "user/status" }, Requests().Take(3));
            Assert.Equal("s1_02", (string)User["stories"]["story_1"]["currentScenarioID"]);
            // s1_01 finished with choice 1 gives story_1 20 points.
            Assert.Equal(20, (int)User["stories"]["story_1"]["currentStoryPoint"]);

            // Two next scenarios (the first on a later stage): the first interstitial is queued and the player picks.
            NBPTMainSystem.scenarioFinish_Post = new NBPTMainSystem.ScenarioFinishPost { scenarioID = "s1_02", route = 1 };
            Stopover.nextScene = "Story";
            Run("scene Stopover");
            StepUntil(() => Active == "StorySelectEnd", 1200);
            Assert.Equal(new[] { "user/scenario/finish", "user/status" }, Requests().Take(2));
            // The queued interstitial is counted in this key.
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_story_interstitial_start", 0));
            StepUntil(() => !ShowInterstitialScript.Instance.isShowInterstitial);
            // Once shown, no further interstitial is left ready.
            Assert.False(IronSource.Agent.isInterstitialReady());
        }

        [Fact]
        public void TheHeadersGemCountFollowsUserStatusUpTo999()
        {
            Text gems = HeaderManager.headerObj.transform.Find("GemCount").GetComponent<Text>();
            Stopover.nextScene = "Menu";
            Run("scene Stopover");
            Reach("Menu");
            Run("frames 2");
            Assert.Equal("5", gems.text);

            // 1200 gems on the server show as 999, the header's cap.
            User["coin"] = 1200;
            Stopover.nextScene = "Menu";
            Run("scene Stopover");
            Reach("Menu");
            Run("frames 2");
            Assert.Equal("999", gems.text);

            // The sale icon follows the flag within a frame, and the shop opens in the normal
            // type.
            NBPTMainSystem.isIAPSale = true;
            Run("frames 1");
            Assert.True(Shown("Header/IAPSaleIcon"));
            Run("call HeaderManager.ShowPurchaseGems");
            Assert.Equal(PurchaseManager.Type.Normal, PurchaseManager.type);
            Assert.True(Shown("PurchaseGems"));
        }

        [Fact]
        public void HeaderAndFooterShowPerScene()
        {
            GameObject header = HeaderManager.headerObj, footer = FooterManager.footerObj;
            // Pairs of scene and whether the header and footer show there.
            foreach (var (scene, shown) in new[] { ("Main", false), ("PrologueEnd", false), ("HowToPlay", false), ("MyPage", true), ("ImageAlbum", true) })
            {
                Run("scene " + scene);
                Assert.True(header.activeSelf == shown && footer.activeSelf == shown, scene);
            }
            // The language screen shows them once the first start is done; the story's return hides them everywhere.
            Run("scene LanguageSelect");
            Assert.False(footer.activeSelf);
            PlayerPrefs.SetInt("nbpt_first_startup", 1);
            Run("scene LanguageSelect");
            Assert.True(header.activeSelf && footer.activeSelf);
            ADVManager.advReturn = true;
            Run("scene MyPage");
            Assert.False(header.activeSelf || footer.activeSelf);

            // A destroyed footer no longer follows the scene loads.
            Text balloon = footer.GetComponent<FooterManager>().moviereward_ballon_nextTimeText;
            // Destroy takes effect at the end of the frame, hence the frame step before the load.
            UnityEngine.Object.Destroy(footer);
            Run("frames 1");
            // Blanked so that a write from a footer still handling scene loads would show.
            balloon.text = "";
            Run("scene ImageAlbum");
            Assert.Equal("", balloon.text);
        }

        [Fact]
        public void TheFreeVideoBalloonShowsTheWaitOnlyOnMyPage()
        {
            Transform footer = FooterManager.footerObj.transform;
            Run("scene MyPage");
            Assert.True(footer.Find("moviereward_ballon").gameObject.activeSelf);
            Assert.False(footer.Find("moviereward_ballon_nextTime").gameObject.activeSelf);

            // Starts the free video wait; right after, a wait just under three hours reads "After
            // 02 h 59 m".
            NBPTMainSystem.UpdateWatchRecoveryTime_FREE();
            Run("frames 1");
            Assert.False(footer.Find("moviereward_ballon").gameObject.activeSelf);
            Assert.True(footer.Find("moviereward_ballon_nextTime").gameObject.activeSelf);
            Assert.Equal("After 02 h 59 m", footer.Find("moviereward_ballon_nextTime/moviereward_ballon_nextTimeText").GetComponent<Text>().text);
            Run("scene ScenarioAlbum");
            Assert.False(footer.Find("moviereward_ballon_nextTime").gameObject.activeSelf);
        }

        [Fact]
        public void ThePageNameAndHelpFollowTheScene()
        {
            var pages = HeaderManager.headerObj.GetComponent<HeaderPagenameManager>();
            Run("scene ScenarioAlbum");
            Assert.True(pages.pageNameUI.activeSelf && pages.scenarioalbum.activeSelf);
            Assert.False(pages.story.activeSelf);
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.youCanReadBackTheStoryYouHaveFinishedReadingAsManyTimesAsYouLike), pages.pageDescription.text);
            Run("scene Story");
            Assert.True(pages.story.activeSelf);
            Assert.False(pages.scenarioalbum.activeSelf);
            Run("scene MyPage");
            Assert.False(pages.pageNameUI.activeSelf);
        }

        // A PNG's signature and header with its size; the engine stand-in reads no pixels.
        static byte[] Png(int width, int height)
        {
            // 33 bytes: the 8-byte signature, the IHDR length and name, then width at 16 and
            // height at 20; bytes 24 to 32 stay zero.
            var bytes = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(bytes, 0);
            // PNG sizes are big-endian, so BitConverter's little-endian bytes are reversed
            // (assumes a little-endian host). Worked: 320 becomes 00 00 01 40.
            BitConverter.GetBytes(width).Reverse().ToArray().CopyTo(bytes, 16);
            BitConverter.GetBytes(height).Reverse().ToArray().CopyTo(bytes, 20);
            return bytes;
        }

        [Fact]
        public void TheTitleShowsTheImageOfTheSetLanguageOnceLoaded()
        {
            // The two images differ in size, so the shown sprite's 320 x 100 tells which language
            // file was used.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "title_en.png"), Png(320, 100));
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "title_de.png"), Png(640, 200));
            // A second localised image, whose file is missing, holds nothing up.
            SceneManager.sceneLoaded += (scene, mode) => Player.SceneTable.Set(UnityEngine.Object.Instantiate(GameObject.Find("Canvas/Title"),
                GameObject.Find("Canvas").transform).GetComponent<ChangeImageLanguageType>(), "baseFileName", "logo.png");
            SceneManager.LoadScene("Top");
            Run("frames 1");
            CanvasGroup canvas = GameObject.Find("Canvas").GetComponent<CanvasGroup>();
            // The canvas fades in to 1 only once the images are loaded.
            StepUntil(() => canvas.alpha == 1f);
            Sprite title = GameObject.Find("Canvas/Title").GetComponent<Image>().sprite;
            Assert.Equal(320f, title.rect.width);
            Assert.Equal(100f, title.rect.height);
        }

        // Leaves the statics of screen changes as a fresh run has them.
        public override void Dispose()
        {
            // Screen-change statics outlive the scene, so they are reset before the base tears
            // down.
            ChangeSceneAsync.isProcessing = false;
            ChangeSceneAsync.returnSceneName.Clear();
            CommonUI.changeUI_flag = CommonUI.waitChangeUI = CommonUI.forceCancelNextScene = false;
            CommonUI.staticNextScene = string.Empty;
            Stopover.nextScene = null;
            ADVManager.advReturn = NBPTMainSystem.isIAPSale = false;
            base.Dispose();
        }
    }
}
