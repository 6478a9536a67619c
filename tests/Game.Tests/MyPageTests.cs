// MyPage: the notices (InfoManager), the present box (MailManager), the login bonus with its video reward
// (LoginBonusManager, ShowRewardedVideoScript), the free coin fragment (FragmentManager) and the end-of-story pop-up
// (MyPageManager), reached from Top after the asset download as a player would.
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    /// <summary>
    /// Each test gets a fresh user registered in the constructor and reads or edits that user's
    /// story server record through User. Tests that need a different starting state change User or
    /// call the server before ToMyPage, because ToMyPage launches the game, which then loads that
    /// record.
    /// </summary>
    public class MyPageTests : Harness
    {
        /// <summary>
        /// Identifies the registered user in every server call and in Launch; xUnit builds a new
        /// instance for each test, so each test has its own user.
        /// </summary>
        readonly string token;

        public MyPageTests()
        {
            token = Register();
            // The tests that clear StoryRequests and then assert it is empty depend on this
            // recording being turned on.
            RecordStoryRequests();
        }

        /// <summary>
        /// Expression-bodied, so each use fetches the record again. Tests write fields such as
        /// loginBonusDay into it before launching, and read coin counts back from it after acting.
        /// </summary>
        JsonObject User => Server.StoryUser(token);

        // A new run past the first start and the prologue: DownloadAssets → Top → Start → MyPage.
        void ToMyPage()
        {
            // This flag is static and survives a relaunch. Clearing it makes each ToMyPage a new
            // run for the once-per-run forced notice, which the second ToMyPage call in
            // AForcedNoticeShowsOncePerRunUntilDontShowAgainIsTicked relies on.
            InfoManager.forceViewChecked = false;
            PlayerPrefs.SetInt("nbpt_first_privacy_policy", 1);
            PlayerPrefs.SetInt("nbpt_prologue", 1);
            Launch(token);
            Reach("Top");
            Click("Canvas/Start");
            Reach("MyPage");
        }

        void Reach(string scene)
        {
            // Checking the scene name alone is not enough: the event-system check holds the test
            // until input is enabled again, so the next Click is not sent while it is off.
            StepUntil(() => Active == scene && NBPTMainSystem.eventSystemObj.activeSelf, 3000);
        }

        /// <summary>
        /// Takes only direct children, in sibling order, so rows[0] is the top row of the list.
        /// GameObject.Find returns null for a missing or inactive object, so the list must be on
        /// screen.
        /// </summary>
        static Transform[] Rows(string content) => GameObject.Find(content).transform.Cast<Transform>().ToArray();

        [Fact]
        public void NoticesShowTheirMarksUntilReadAndOpenTheirDetail()
        {
            ToMyPage();
            // The forced notice comes first and counts as read.
            Assert.Equal("Welcome", Text("Canvas/NewsViewCanvas/ScrollView/Content/Title"));
            Click("Canvas/NewsViewCanvas/Close");
            Assert.False(Shown("Canvas/NewsViewCanvas"));
            // The mark stays on after the forced notice is closed because the bug notice is still
            // unread.
            Assert.True(Shown("Canvas/InfoButton/Mark"));

            Click("Canvas/InfoButton");
            Transform row = Rows("Canvas/NewsCanvas/ScrollView/Content").Single();
            Assert.Equal("Welcome", row.Find("TitleText").GetComponent<Text>().text);
            // The banner is both shown on the row and written to the Cache/banner folder under
            // DataPath.
            Assert.Equal("info_1", row.Find("banner").GetComponent<Image>().sprite.name);
            Assert.True(File.Exists(Path.Combine(DataPath, "Cache", "banner", "banner_info")));
            // The forced notice counted as read when it was closed, so its row has no unread mark.
            Assert.False(row.Find("icon_ surprisedmark").gameObject.activeSelf);
            // The Update tab has no mark because its only notice was read; the Bug tab still has
            // one.
            Assert.False(Shown("Canvas/NewsCanvas/Update/Mark"));
            Assert.True(Shown("Canvas/NewsCanvas/Bug/Mark"));

            // Switching tabs rebuilds the list, so the row is looked up again before it is used.
            Click("Canvas/NewsCanvas/Bug");
            row = Rows("Canvas/NewsCanvas/ScrollView/Content").Single();
            Assert.True(row.Find("icon_ surprisedmark").gameObject.activeSelf);
            Click(Player.Host.PathOf(row));
            Assert.Equal("A known issue is being fixed.", Text("Canvas/NewsViewCanvas/ScrollView/Content/Text"));
            // Only a forced notice offers the do-not-show-again toggle.
            Assert.False(Shown("Canvas/NewsViewCanvas/DontDisplay"));
            Click("Canvas/NewsViewCanvas/Close");
            // Lets the marks refresh after the detail view closes, before the marks are checked.
            Run("frames 10");
            Assert.False(Shown("Canvas/InfoButton/Mark"));
            Assert.False(Shown("Canvas/NewsCanvas/Bug/Mark"));
            Assert.False(Rows("Canvas/NewsCanvas/ScrollView/Content").Last().Find("icon_ surprisedmark").gameObject.activeSelf);
            // Read state is kept per notice as a PlayerPrefs flag; the key carries the notice kind
            // and its id, here 2.
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_readed_bug_info_id_2", 0));
        }

        [Fact]
        public void AForcedNoticeShowsOncePerRunUntilDontShowAgainIsTicked()
        {
            ToMyPage();
            Assert.True(Shown("Canvas/NewsViewCanvas/DontDisplay"));
            // Visiting LoginBonus and coming back is still the same run, so the forced notice must
            // not open again.
            Click("Canvas/NewsViewCanvas/Close");
            Click("Canvas/LoginBonus");
            Reach("LoginBonus");
            Click("Canvas/Close");
            Reach("MyPage");
            Assert.False(Shown("Canvas/NewsViewCanvas"));

            // A new run shows the forced notice again, because the toggle was left unticked.
            ToMyPage();
            Assert.Equal("Welcome", Text("Canvas/NewsViewCanvas/ScrollView/Content/Title"));
            Click("Canvas/NewsViewCanvas/DontDisplay");
            Click("Canvas/NewsViewCanvas/Close");
            // Ticking the toggle stores a PlayerPrefs flag keyed by the notice id, and that flag
            // keeps the notice closed on later runs.
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_info_id_1", 0));

            ToMyPage();
            Assert.False(Shown("Canvas/NewsViewCanvas"));
        }

        [Fact]
        public void ThePresentBoxReceivesOneThenAllAndTheGemsRise()
        {
            Call("user/present/add", token, "presentID", "login_day_coin_2");
            // The date has fractional seconds, and the mail list must still read it under the
            // comma-decimal culture set below.
            User["presents"][0]["presentDate"] = "2024-05-06 07:08:09.5";
            ToMyPage();
            Click("Canvas/NewsViewCanvas/Close");
            Assert.True(Shown("Canvas/MailButton/Mark"));
            // The header starts at 5. Receiving the 2-coin row makes it 7, and receiving the
            // remaining gift makes it 12, so that gift carries 5.
            Assert.Equal("5", Text("Header/GemCount"));

            // On a device whose locale writes a decimal comma.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // Only the opening of the mail list runs under de-DE, where the stored dates are
            // parsed. The finally block restores the culture so the rest of the test and other
            // tests are not affected.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { Click("Canvas/MailButton"); StepUntil(() => Shown("Canvas/MailCanvas")); }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
            Transform[] rows = Rows("Canvas/MailCanvas/ScrollView/Content");
            // The present added above is listed first, ahead of the welcome gift.
            Assert.Equal(new[] { "2 coins", "Welcome gift" }, rows.Select(r => r.Find("DescriptionText").GetComponent<Text>().text));
            // The stored date is read as UTC and shown in local time with whole seconds, so the
            // fractional part is dropped.
            Assert.Equal(new System.DateTime(2024, 5, 6, 7, 8, 9, System.DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"), rows[1].Find("TitleText").GetComponent<Text>().text);
            Assert.Equal("coin", rows[0].Find("Item_Icon").GetComponent<Image>().sprite.name);
            Click(Player.Host.PathOf(rows[0]) + "/button_sub_SS");
            // Waits for the list to shrink to one row and for input to come back; the two frames
            // that follow let the header update.
            StepUntil(() => Rows("Canvas/MailCanvas/ScrollView/Content").Length == 1 && NBPTMainSystem.eventSystemObj.activeSelf);
            Run("frames 2");
            Assert.Equal("7", Text("Header/GemCount"));

            Click("Canvas/MailCanvas/ReceiveAll");
            StepUntil(() => Rows("Canvas/MailCanvas/ScrollView/Content").Length == 0 && NBPTMainSystem.eventSystemObj.activeSelf);
            Run("frames 2");
            Assert.Equal("12", Text("Header/GemCount"));
            Assert.False(Shown("Canvas/MailButton/Mark"));
            // With nothing left to receive, the empty notice shows and the mark on MailButton goes
            // off.
            Assert.True(Shown("Canvas/MailCanvas/NoUnreceived"));

            Click("Canvas/MailCanvas/Received");
            Assert.Equal(2, Rows("Canvas/MailCanvas/ScrollView/Content").Length);
            string received = (string)User["presents"][0]["receivedDate"];
            // Parsed under the restored culture, then treated as UTC and turned into local time,
            // the same way the presentDate check works.
            string local = System.DateTime.SpecifyKind(System.DateTime.Parse(received), System.DateTimeKind.Utc).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
            Assert.Contains(Rows("Canvas/MailCanvas/ScrollView/Content"), r => r.Find("TitleText").GetComponent<Text>().text == local);
            // The Received tab has nothing to collect, so ReceiveAll is hidden there.
            Assert.False(Shown("Canvas/MailCanvas/ReceiveAll"));
        }

        [Fact]
        public void ReceiveAllWithNothingLeftSendsNothing()
        {
            // ToList copies the presents first, so the loop does not walk the live array while the
            // use calls run.
            foreach (var present in User["presents"].AsArray().ToList())
                Call("user/present/use", token, "presentID", present["presentID"].ToString());
            ToMyPage();
            Click("Canvas/NewsViewCanvas/Close");
            Assert.False(Shown("Canvas/MailButton/Mark"));
            Click("Canvas/MailButton");
            StepUntil(() => Shown("Canvas/MailCanvas"));
            Assert.Empty(Rows("Canvas/MailCanvas/ScrollView/Content"));
            // An empty list disables the button.
            Assert.False(GameObject.Find("Canvas/MailCanvas/ReceiveAll").GetComponent<Button>().interactable);
            StoryRequests.Clear();
            MailManager mail = Object.FindObjectOfType<MailManager>();
            // Starting the coroutine directly gets past the disabled button, so it checks that
            // ReceiveAllCoroutine itself sends no request when the list is empty.
            mail.StartCoroutine(mail.ReceiveAllCoroutine());
            Run("frames 10");
            Assert.Empty(StoryRequests);
            Assert.True(Shown("Canvas/MailCanvas/NoUnreceived"));
        }

        [Fact]
        public void TheLoginBonusShowsTheDayAndGrantsItsVideoRewardOnce()
        {
            ToMyPage();
            Click("Canvas/NewsViewCanvas/Close");
            // With only the initial-data atlas loaded, each coming day still shows its own image.
            var atlas = SpriteAtlasManager.spriteAtlas;
            // The atlas is cleared only while the scene loads and is put back right after, so the
            // images set during loading must come from elsewhere.
            SpriteAtlasManager.spriteAtlas = null;
            Click("Canvas/LoginBonus");
            Reach("LoginBonus");
            SpriteAtlasManager.spriteAtlas = atlas;
            // Opening the screen moves the day from 0 to 1.
            Assert.Equal(1, (int)User["loginBonusDay"]);
            Assert.Equal("1 coin", Text("Canvas/LoginBonusManager/loginBonusText"));
            Assert.Equal("×2", Text("Canvas/LoginBonusManager/sinceTomorrowLoginBonusNumText0"));
            // Six coming days, each with its own image.
            Assert.Equal(new[] { "coin_fragment", "coin", "coin", "coin_fragment", "coin", "coin_fragment" },
                Object.FindObjectOfType<LoginBonusManager>().sinceTomorrowLoginBonusImage.Select(i => i.sprite.name));
            int coins = (int)User["coin"];

            // Watching the video pays one more coin, raises the coin count by 1 and stores the
            // one-time flag in PlayerPrefs.
            Click("Canvas/WatchPOP/GetMore");
            StepUntil(() => Shown("Canvas/WatchedPOP") && NBPTMainSystem.eventSystemObj.activeSelf);
            Assert.Equal("Login bonus reward", Text("Canvas/WatchedPOP/RewardText"));
            Assert.Equal("×1", Text("Canvas/WatchedPOP/RewardNumText"));
            Assert.Equal(coins + 1, (int)User["coin"]);
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_loginbonus_ad_reward", 0));

            Click("Canvas/Close");
            Reach("MyPage");
            Click("Canvas/LoginBonus");
            Reach("LoginBonus");
            // With the flag set, a second visit on the same day no longer offers the video.
            Assert.False(Shown("Canvas/WatchPOP/GetMore"));
        }

        [Fact]
        public void AFailedLoginBonusRequestAnsweredNoStaysOnMyPageAndLetsTheNextChangeRun()
        {
            ToMyPage();
            Click("Canvas/NewsViewCanvas/Close");
            var get = Server.Story["user/loginbonus/get"];
            // Every get request now fails with status 500; the old handler is kept in get so it
            // can be restored below.
            Server.Story["user/loginbonus/get"] = (form, t) => throw new GameServer.ApiError(500, "busy");
            StoryRequests.Clear();
            Click("Canvas/LoginBonus");
            // Answering NO to the retry question must leave the player on MyPage with the day
            // unchanged at 0.
            Answer("YESNO", "NO");
            Run("frames 10");
            Assert.Equal("MyPage", Active);
            Assert.Empty(StoryRequests);
            Assert.Equal(0, (int)User["loginBonusDay"]);

            // With the handler restored, the next click must still change scenes; the failure did
            // not leave the button blocked.
            Server.Story["user/loginbonus/get"] = get;
            Click("Canvas/LoginBonus");
            Reach("LoginBonus");
            Assert.Equal(1, (int)User["loginBonusDay"]);
        }

        [Fact]
        public void TheLoginBonusLoopsPastTheFixedTable()
        {
            // Day 6 of a table of 3 fixed days and a loop of 2: loop entry 1, then 2 and 1 for the coming days.
            User["loginBonusDay"] = 5;
            ToMyPage();
            Click("Canvas/NewsViewCanvas/Close");
            Click("Canvas/LoginBonus");
            Reach("LoginBonus");
            // Entering the screen moves the day from 5 to 6.
            Assert.Equal(6, (int)User["loginBonusDay"]);
            Assert.Equal("1 coin", Text("Canvas/LoginBonusManager/loginBonusText"));
            Assert.Equal("×2", Text("Canvas/LoginBonusManager/sinceTomorrowLoginBonusNumText0"));
            Assert.Equal("×1", Text("Canvas/LoginBonusManager/sinceTomorrowLoginBonusNumText1"));
        }

        [Fact]
        public void AVideoAddsAFreeCoinFragmentAndRestartsTheWait()
        {
            ToMyPage();
            Click("Canvas/NewsViewCanvas/Close");
            // Fragment0 shows the current count of zero; each count has its own Fragment object.
            Assert.True(Shown("Canvas/FragmentManager/Fragment0"));
            Click("Canvas/FragmentManager/Watch");
            StepUntil(() => Shown("Canvas/PopUp_SS") && NBPTMainSystem.eventSystemObj.activeSelf);
            Run("frames 2");
            // One video takes the count from 0 to 1. The display moves to Fragment1 in both the
            // manager and the small pop-up, and Watch hides while the wait runs again.
            Assert.Equal(1, (int)User["coinFragments"]);
            Assert.True(Shown("Canvas/FragmentManager/Fragment1") && Shown("Canvas/PopUp_SS/Fragment1"));
            Assert.False(Shown("Canvas/FragmentManager/Fragment0"));
            Assert.False(Shown("Canvas/FragmentManager/Watch"));
            Assert.Equal("02 h 59 m", Text("Canvas/FragmentManager/TimeFrame/Text"));
        }

        [Fact]
        public void AFullSetOfFragmentsBecomesACoin()
        {
            // With four fragments, the video adds the fifth, which completes the set.
            User["coinFragments"] = 4;
            ToMyPage();
            Click("Canvas/NewsViewCanvas/Close");
            Click("Canvas/FragmentManager/Watch");
            StepUntil(() => Shown("Canvas/PopUp_L") && NBPTMainSystem.eventSystemObj.activeSelf);
            // The large pop-up shows the coin count going from 5 to 6. The fragment display goes
            // back to Fragment0, and the small fragment pop-up is not shown.
            Assert.Equal(("5", "6"), (Text("Canvas/PopUp_L/LeftText"), Text("Canvas/PopUp_L/RightText")));
            Assert.True(Shown("Canvas/FragmentManager/Fragment0"));
            Assert.False(Shown("Canvas/PopUp_SS"));
        }

        [Fact]
        public void TheEndOfStoryPopUpShowsOnceAfterTheStoryEnded()
        {
            // A static flag, raised before launch to make MyPage open the end-of-story dialog.
            NBPTMainSystem.isEndPOPShow = true;
            ToMyPage();
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.theStoryGreetedTheEnding), DialogText("OK"));
            Answer("OK", "OK");
            Click("Canvas/NewsViewCanvas/Close");
            Click("Canvas/LoginBonus");
            Reach("LoginBonus");
            Click("Canvas/Close");
            Reach("MyPage");
            Run("frames 10");
            // After the dialog is answered once, returning from LoginBonus must not bring it back.
            Assert.False(Shown(DialogPath + "OK"));
        }
    }
}
