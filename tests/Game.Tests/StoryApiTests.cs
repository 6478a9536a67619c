// The story API: language choice and registration, MyWebRequest.Post's dialog rules, and the replies that
// change the game's state, against the story server stand-in.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;
    using Dialog = MyWebRequest.ErrorDialogType;

    /// <summary>
    /// The tests drive MyWebRequest.Post with each ErrorDialogType and read the reply state left on
    /// NBPTMainSystem. Server errors are produced by asking for scenarios that are locked, stages
    /// that don't exist and the like.
    /// </summary>
    public class StoryApiTests : Harness
    {
        static WWWForm Form(params string[] pairs)
        {
            // Pairs alternate name and value, so Form("a", "1", "b", "2") adds a=1 and b=2. It
            // needs an even count.
            var form = new WWWForm();
            for (int i = 0; i < pairs.Length; i += 2) form.AddField(pairs[i], pairs[i + 1]);
            return form;
        }

        // Boots, registers an account on the server and uses its token; records the story requests.
        string BootWithUser()
        {
            // BootWithUser boots the game, then registers a user directly on the server. Its token
            // becomes the game's static token, and request recording starts only after that, so
            // the registration is not counted in StoryRequests.
            Boot();
            string token = Register();
            NBPTMainSystem.userToken = token;
            RecordStoryRequests();
            return token;
        }

        [Fact]
        public void ChoosingALanguageRegistersThisDeviceAndGoesToDownloadAssets()
        {
            Boot();
            StepUntil(() => Active == "LanguageSelect");
            Click("Canvas/Button_fr");
            Assert.Equal("Start language select (fr): Français.", Answer("YESNO", "YES"));
            StepUntil(() => Active == "DownloadAssets", 1200);

            // Each PlayerPrefs read has a default that differs from the expected value, for
            // example a first_startup default of 0 against 1 and a language_type default of 2
            // against 1. A key that was never written makes the assertion fail.
            string token = PlayerPrefs.GetString("nbpt_user_token", "");
            var user = Server.StoryUser(token);
            Assert.Equal("fr", (string)user["lang"]);
            Assert.Equal(PlayerPrefs.GetString("nbpt_device_id", ""), (string)user["deviceID"]);
            Assert.Equal((int)user["userID"], PlayerPrefs.GetInt("nbpt_user_id", 0));
            Assert.Equal((string)user["transferCode"], PlayerPrefs.GetString("nbpt_transfer_code", ""));
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_first_startup", 0));
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_language_type", 2));

            // After a restart the kept token is sent and accepted (the store list comes back).
            EngineHost.Reset();
            // After a reset, the static token and product list are emptied. The boot reads the
            // token back from PlayerPrefs, and the product list reaching 2 items shows the server
            // accepted it.
            NBPTMainSystem.userToken = "";
            NBPTMainSystem.purchaseProducts = new Purchaser.PurchaseProduct[0];
            Boot();
            Assert.Equal(token, NBPTMainSystem.userToken);
            StepUntil(() => NBPTMainSystem.purchaseProducts.Length == 2, 3000);
        }

        [Fact]
        public void AnsweringNoToTheLanguageKeepsTheFirstStart()
        {
            // Answering NO leaves the game on LanguageSelect with no user created on the server
            // and first_startup still 0.
            Boot();
            StepUntil(() => Active == "LanguageSelect");
            Run("click Canvas/Button_de");
            Answer("YESNO", "NO");
            Run("frames 30");
            Assert.Equal("LanguageSelect", Active);
            Assert.Empty(Server.StoryUsers);
            Assert.Equal(0, PlayerPrefs.GetInt("nbpt_first_startup", 0));
        }

        // A locked scenario is refused until the one before it is finished (done while the dialog waits).
        void UnlockSecondScenario(string token)
        {
            // UnlockSecondScenario starts and finishes s1_01 with direct server calls, which is
            // what unlocks s1_02. The tests run it while a dialog is still waiting.
            Call("user/scenario/start", token, "scenarioID", "s1_01");
            Call("user/scenario/finish", token, "scenarioID", "s1_01", "route", "1");
        }

        [Fact]
        public void YesNoGivesUpOnNoAndResendsOnYes()
        {
            // s1_02 is locked, so the server answers with an error. NO gives up: the result is
            // false, apiError keeps the server's message and only the one request was sent.
            string token = BootWithUser();
            Post("user/scenario/start", Dialog.YESNO, Form("scenarioID", "s1_02", "lang", "en"));
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.couldNotConnectToTheNetworkDoYouWantToReconnect), Answer("YESNO", "NO"));
            Assert.False(PostResult());
            Assert.Equal("scenario is locked", NBPTMainSystem.apiError.errors);
            Assert.Single(StoryRequests);

            // This time the scenario is unlocked while the YESNO dialog waits, so YES resends the
            // same form and succeeds with the scenario's title.
            Post("user/scenario/start", Dialog.YESNO, Form("scenarioID", "s1_02", "lang", "en"));
            WaitDialog("YESNO");
            UnlockSecondScenario(token);
            Answer("YESNO", "YES");
            Assert.True(PostResult());
            Assert.Equal("The way home", NBPTMainSystem.scenarioStart.title);
        }

        [Fact]
        public void OkGivesUpAndOkRetryResendsUntilItSucceeds()
        {
            string token = BootWithUser();
            // With OK, one press gives up and the result is false.
            Post("user/scenario/start", Dialog.OK, Form("scenarioID", "s1_02", "lang", "en"));
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress), Answer("OK", "OK"));
            Assert.False(PostResult());

            // With OK_RETRY, each OK resends. The first resend is still refused and shows OK
            // again; after the unlock the next one succeeds. The count of 4 is one request from
            // the OK post plus three from OK_RETRY (first send and two resends).
            Post("user/scenario/start", Dialog.OK_RETRY, Form("scenarioID", "s1_02", "lang", "en"));
            Answer("OK", "OK");
            WaitDialog("OK");
            UnlockSecondScenario(token);
            Answer("OK", "OK");
            Assert.True(PostResult());
            Assert.Equal(4, StoryRequests.Count);
            Assert.Equal("The way home", NBPTMainSystem.scenarioStart.title);
        }

        [Fact]
        public void NotifyCountsAnErrorAsSuccessAndNoneGivesUpWithoutADialog()
        {
            BootWithUser();
            // NOTIFY returns true for a server error while apiError still holds it. NONE returns
            // false without showing a dialog. The count of 2 shows neither one resent.
            Assert.True(PostAndWait("user/stage/get", Dialog.NOTIFY, Form("stageID", "none", "lang", "en")));
            Assert.Equal("unknown stageID", NBPTMainSystem.apiError.errors);
            Assert.False(PostAndWait("user/stage/get", Dialog.NONE, Form("stageID", "none", "lang", "en")));
            Assert.False(FileManager.myDialog.GetShowDialog());
            Assert.Equal(2, StoryRequests.Count);
            // A later success clears the error.
            Assert.True(PostAndWait("user/stage/get", Dialog.NONE, Form("stageID", "stage_1_1", "lang", "en")));
            // A successful reply sets apiError back to null and fills stageGet, here with 2
            // scenarios.
            Assert.Null(NBPTMainSystem.apiError);
            Assert.Equal(2, NBPTMainSystem.stageGet.scenarios.Length);
        }

        [Fact]
        public void ANetworkErrorIsRetriedAfterAnOkDialog()
        {
            BootWithUser();
            string apiURL = NBPTMainSystem.apiURL;
            // FreePort supplies a port for the URL with no server behind it, so the request fails
            // at the network level. The real URL is put back before OK is pressed, so the retry
            // reaches the server and returns the user's 5 coins.
            NBPTMainSystem.apiURL = "http://127.0.0.1:" + GameServer.Server.FreePort() + "/api/";
            Post("user/status", Dialog.OK);
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress), Answer("OK", "OK"));
            NBPTMainSystem.apiURL = apiURL;
            Answer("OK", "OK");
            Assert.True(PostResult());
            Assert.Equal(5, NBPTMainSystem.userStatus.coin);
        }

        [Fact]
        public void AnHttpErrorWhoseBodyIsNotJsonShowsTheDialogAndGivesUp()
        {
            BootWithUser();
            string apiURL = NBPTMainSystem.apiURL;
            // A server that answers a missing field with a plain-text 404 (the resource server's script).
            NBPTMainSystem.apiURL = Url + "php/";
            // The php script answers with a non-JSON body. One OK ends the request with a false
            // result and no retry, and the event system object is left active.
            Post("DownloadResources.php", Dialog.OK);
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress), Answer("OK", "OK"));
            NBPTMainSystem.apiURL = apiURL;
            Assert.False(PostResult());
            Assert.True(NBPTMainSystem.eventSystemObj.activeSelf);
        }

        [Fact]
        public void ARefusedStoredTokenShowsTheHandOverDialog()
        {
            // The token is stored in PlayerPrefs, then the account is transferred to a newly
            // registered user, so the server refuses the old token. Even with NONE the hand-over
            // dialog is shown; the result is true and apiError is "auth error".
            string token = BootWithUser();
            PlayerPrefs.SetString("nbpt_user_token", token);
            string code = (string)Server.StoryUser(token)["transferCode"];
            Call("transfer/password/save", token, "password", "password1");
            Call("transfer/do", Register(), "transferCode", code, "password", "password1");

            Post("user/status", Dialog.NONE);
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.youCanNotLogInBecauseItIsAHandedOverAccount), Answer("OK", "OK"));
            Assert.True(PostResult());
            Assert.Equal("auth error", NBPTMainSystem.apiError.errors);
        }

        [Fact]
        public void StatusPutsThePlayersNamesIntoTheScenarioPlayerAndNameSaveChangesThem()
        {
            string token = BootWithUser();
            // A name saved directly on the server reaches ADVManager's player names on the next
            // status. Saving through Post updates the game and the server together.
            Call("user/name/save", token, "firstName", "Alex", "lastName", "Smith");
            Assert.True(PostAndWait("user/status", Dialog.OK));
            Assert.Equal("Alex", ADVManager.playername);
            Assert.Equal("Smith", ADVManager.playerlastnames);
            Assert.Equal("s1_01", NBPTMainSystem.userStatus.scenarioStatus[0].nextScenarios[0].scenarioID);

            Assert.True(PostAndWait("user/name/save", Dialog.OK, Form("firstName", "Sam", "lastName", "Lee", "lang", "ja")));
            Assert.Equal("Sam", ADVManager.playername);
            Assert.Equal("Lee", NBPTMainSystem.userStatus.lastName);
            Assert.Equal("Sam", (string)Server.StoryUser(token)["firstName"]);
        }

        [Fact]
        public void StoreItemsSetTheSaleFlagUntilTheLimitedItemIsBought()
        {
            // The sale flag is set while the limited item (purchase limit 1) can still be bought.
            // Logging one purchase of it raises its count to 1, and the next storeitem/get clears
            // the flag.
            BootWithUser();
            Assert.True(PostAndWait("storeitem/get", Dialog.OK));
            Assert.True(NBPTMainSystem.isIAPSale);
            Assert.Equal(2, NBPTMainSystem.purchaseProducts.Length);
            Assert.Equal("gem_sale_30", NBPTMainSystem.purchaseProducts[1].UnityProductId);
            Assert.Equal("store_gem_30", NBPTMainSystem.purchaseProducts[1].ItemId);
            Assert.Equal(1, NBPTMainSystem.purchaseProducts[1].purchaseLimit);

            Assert.True(PostAndWait("storeitem/log/add", Dialog.OK, Form("storeItemID", "gem_sale_30", "lang", "en")));
            Assert.Equal(1, NBPTMainSystem.storeItemGet.storeItems[1].purchaseCount);
            Assert.True(PostAndWait("storeitem/get", Dialog.OK));
            Assert.False(NBPTMainSystem.isIAPSale);
        }

        [Fact]
        public void AppVersionAsksForAnUpdateOnlyWhenTheAndroidListLacksThisVersion()
        {
            BootWithUser();
            // The first version entry is changed in the server's state; its version field holds
            // ';'-separated values. The game asks for an update only while that entry is there and
            // lacks this version. With the entry removed, isUpdate is false again.
            Assert.True(PostAndWait("app/version/get", Dialog.OK));
            Assert.False(NBPTMainSystem.isUpdate);
            Server.State["appVersions"][0]["version"] = "1.0.1;1.1.0";
            Assert.True(PostAndWait("app/version/get", Dialog.OK));
            Assert.True(NBPTMainSystem.isUpdate);
            Server.State["appVersions"].AsArray().RemoveAt(0);
            Assert.True(PostAndWait("app/version/get", Dialog.OK));
            Assert.False(NBPTMainSystem.isUpdate);
        }

        [Fact]
        public void GemsBuyStoryTicketsAndAffection()
        {
            string token = BootWithUser();
            Assert.True(PostAndWait("user/status", Dialog.OK));
            // The gauge is lowered by 3 locally and its current value is sent with usePoint 2.
            // Coins go from 5 to 3 on both client and server, and the gauge ends at storyGaugeMax
            // - 1.
            NBPTMainSystem.StoryGaugeDec(3);
            Assert.True(PostAndWait("user/storypoint/addStoryGauge", Dialog.OK, Form("usePoint", "2", "storyGauge", NBPTMainSystem.StoryGaugeGet().ToString(), "lang", "en")));
            Assert.Equal(3, NBPTMainSystem.userStatus.coin);
            Assert.Equal(NBPTMainSystem.storyGaugeMax - 1, NBPTMainSystem.StoryGaugeGet());
            Assert.Equal(3, (int)Server.StoryUser(token)["coin"]);

            // Spending 1 more gem on story_1 leaves 2 coins and sets its current story point to
            // 100.
            Assert.True(PostAndWait("user/storypoint/addStoryPoint", Dialog.OK, Form("usePoint", "1", "storyID", "story_1", "lang", "en")));
            Assert.Equal(2, NBPTMainSystem.userStatus.coin);
            Assert.Equal(100, NBPTMainSystem.userStatus.scenarioStatus[0].currentStoryPoint);

            // More gems than held: refused, nothing changes.
            Assert.False(PostAndWait("user/storypoint/addStoryPoint", Dialog.NONE, Form("usePoint", "3", "storyID", "story_1", "lang", "en")));
            // Asking for 3 gems with only 2 held is refused with "not enough coin", and the
            // server's coin count stays 2.
            Assert.Equal("not enough coin", NBPTMainSystem.apiError.errors);
            Assert.Equal(2, (int)Server.StoryUser(token)["coin"]);
        }

        [Fact]
        public void FinishingAScenarioShowsTheAffectionPopUpWhenThePointsChange()
        {
            // The first finish of s1_01 with choice 1 and route 1 moves affection from 0 to 20 and
            // sets the pop-up flag.
            string token = BootWithUser();
            Assert.True(PostAndWait("user/status", Dialog.OK));
            Assert.True(PostAndWait("user/scenario/start", Dialog.OK, Form("scenarioID", "s1_01", "lang", "en")));
            var finish = new WWWForm();
            finish.AddField("scenarioID", "s1_01");
            finish.AddField("choice", 1);
            finish.AddField("route", 1);
            Assert.True(PostAndWait("user/scenario/finish", Dialog.OK, finish));
            Assert.Equal(0, NBPTMainSystem.beforeAffection);
            Assert.Equal(20, NBPTMainSystem.nowAffection);
            Assert.True(NBPTMainSystem.isShowAffectionPOP);

            // Reading it again gives no points and no pop-up.
            NBPTMainSystem.isShowAffectionPOP = false;
            // The flag is cleared by hand so that a second finish of the same scenario shows
            // whether it sets it again. It doesn't, and affection stays at 20.
            Assert.True(PostAndWait("user/status", Dialog.OK));
            Assert.True(PostAndWait("user/scenario/finish", Dialog.OK, Form("scenarioID", "s1_01", "route", "1", "lang", "en")));
            Assert.Equal(20, NBPTMainSystem.nowAffection);
            Assert.False(NBPTMainSystem.isShowAffectionPOP);

            // Once the story is over, rereading it from the start counts from 0.
            Call("user/storypoint/addStoryPoint", token, "usePoint", "1", "storyID", "story_1");
            // s1_02 and s1_03a are finished on the server after a story point is bought. With no
            // next scenarios left, finishing s1_01 again counts from 0 and gives 10 for route 1
            // with no choice field.
            foreach (var id in new[] { "s1_02", "s1_03a" })
            {
                Call("user/scenario/start", token, "scenarioID", id);
                Call("user/scenario/finish", token, "scenarioID", id, "route", "1");
            }
            Assert.True(PostAndWait("user/status", Dialog.OK));
            Assert.Empty(NBPTMainSystem.userStatus.scenarioStatus[0].nextScenarios);
            Assert.True(PostAndWait("user/scenario/finish", Dialog.OK, Form("scenarioID", "s1_01", "route", "1", "lang", "en")));
            Assert.Equal(0, NBPTMainSystem.beforeAffection);
            Assert.Equal(10, NBPTMainSystem.nowAffection);
            Assert.True(NBPTMainSystem.isShowAffectionPOP);
        }

        [Fact]
        public void TransferTakesOverTheAccountAndClearsTheOldDevicesKeys()
        {
            // The old account is registered and given a password before boot, so it exists apart
            // from the booted user. Local keys are then set that the transfer is expected to
            // clear.
            string oldToken = Register();
            var old = Server.StoryUser(oldToken);
            Call("transfer/password/save", oldToken, "password", "password1");
            BootWithUser();
            Assert.True(PostAndWait("user/status", Dialog.OK));
            PlayerPrefs.SetString("nbpt_transfer_password", "mine");
            PlayerPrefs.SetInt("nbpt_loginbonus_ad_reward", 1);
            NBPTMainSystem.SaveLoginBonusTime();
            NBPTMainSystem.StoryGaugeDec(2);

            Assert.True(PostAndWait("transfer/do", Dialog.OK, Form("transferCode", (string)old["transferCode"], "password", "password1", "lang", "en")));
            string token = PlayerPrefs.GetString("nbpt_user_token", "");
            // Assert.Same shows the new token now leads to the old account's own server record.
            // The user ID, transfer code and a full story gauge are written to PlayerPrefs, and
            // the password, ad reward and login bonus time keys are deleted.
            Assert.Same(old, Server.StoryUser(token));
            Assert.Equal(token, NBPTMainSystem.userToken);
            Assert.Equal((int)old["userID"], PlayerPrefs.GetInt("nbpt_user_id", 0));
            Assert.Equal((int?)old["userID"], NBPTMainSystem.userStatus.userID);
            Assert.Equal((string)old["transferCode"], PlayerPrefs.GetString("nbpt_transfer_code", ""));
            Assert.Equal(NBPTMainSystem.storyGaugeMax, PlayerPrefs.GetInt("nbpt_story_gauge", 0));
            Assert.False(PlayerPrefs.HasKey("nbpt_transfer_password"));
            Assert.False(PlayerPrefs.HasKey("nbpt_loginbonus_ad_reward"));
            Assert.False(PlayerPrefs.HasKey("nbpt_last_date_time_year_loginbonus"));

            // The same account again within the wait: an error with the hours left, which Post counts as success.
            Call("transfer/password/save", token, "password", "password2");
            // A second transfer of the same account right away returns an error with 24 hours to
            // wait. Post counts it as success, and the stored token does not change.
            Assert.True(PostAndWait("transfer/do", Dialog.OK, Form("transferCode", (string)old["transferCode"], "password", "password2", "lang", "en")));
            Assert.Equal(24, NBPTMainSystem.apiError.hour);
            Assert.Equal(token, PlayerPrefs.GetString("nbpt_user_token", ""));
        }
    }
}
