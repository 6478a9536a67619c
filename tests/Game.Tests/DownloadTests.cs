// The asset download: the "DownloadAssets" scene (Loading) with MyAssetBundleManager and SpriteAtlasManager
// against the asset bundle server: the gauge, the bundles kept in the cache between runs, the next scene, the store wait.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class DownloadTests : Harness
    {
        readonly List<string> downloads = new List<string>();
        readonly List<string> manifests = new List<string>();
        readonly string token;

        public DownloadTests()
        {
            // Records each bundle and manifest request (a manifest is the bundle named after its category).
            var get = Server.Story["assetbundle/get"];
            Server.Story["assetbundle/get"] = (form, t) =>
            {
                (form["fileName"] == form["category"] ? manifests : downloads).Add(form["category"] + "/" + form["fileName"]);
                return get(form, t);
            };
            token = Register();
        }

        public override void Dispose()
        {
            UnityPurchasing.StandInPending.Clear();
            base.Dispose();
        }

        // A run up to the scene Loading goes on to.
        string RunToNextScene()
        {
            Launch(token);
            StepUntil(() => new[] { "PrivacyPolicy", "Main", "Top" }.Contains(Active), 3000);
            return Active;
        }

        string Gauge() => ShownText("Canvas/Loading/text");

        bool Cached(string bundle) => File.Exists(Path.Combine(DataPath, "Cache", bundle));

        [Fact]
        public void DownloadAssetsLoadsTheBundlesWithTheGaugeThenShowsThePrivacyPolicyWhichLeadsOn()
        {
            Launch(token);
            StepUntil(() => Gauge() == "100%", 3000);
            StepUntil(() => Active == "PrivacyPolicy");
            // bgm, se, sysse, voice now; ui and adv_bt through the atlas caches; cg, bg and banner only by name.
            Assert.Equal(new[] { "adv_bt/adv_bt_chara_01", "bgm/bgm_title", "se/se_decide", "sysse/sysse_ok", "ui/ui_item", "voice/voice_sys_001" }, downloads.OrderBy(d => d));
            Assert.True(Cached("bgm/bgm_title") && Cached("ui/ui_item"));
            Assert.False(Cached("banner/banner_info") || Cached("cg/cg_01") || Cached("bg/bg_room"));
            Assert.Equal(new[] { "banner_info" }, MyAssetBundleManager.bundleName_BANNER);
            Assert.Equal(new[] { "adv_bt/adv_bt", "banner/banner", "bg/bg", "bgm/bgm", "cg/cg", "ui/ui" }, manifests.OrderBy(m => m));
            Assert.Equal(new[] { "ui_item" }, MyAssetBundleManager.assetBundleManifestDic_UI.Keys);
            Assert.Equal("Item_Atlas", SpriteAtlasManager.spriteAtlas.name);
            Assert.True(SpriteAtlasManager.spriteAtlasDic.ContainsKey("chara_01_face_Atlas"));
            Assert.Equal(1, PlayerPrefs.GetInt("nbpt_first_privacy_policy", 0));

            // Accepting the policy goes on to Top, which starts the new player's prologue instead.
            Click("Canvas/Accept");
            StepUntil(() => Active == "Main" && !ChangeSceneAsync.isProcessing);
            Assert.True(NBPTMainSystem.isPrologue);
        }

        [Fact]
        public void ARestartLoadsTheBundlesFromTheCacheAndDownloadsNothing()
        {
            RunToNextScene();
            downloads.Clear();
            RunToNextScene();
            Assert.Empty(downloads);
            Assert.Equal("Item_Atlas", SpriteAtlasManager.spriteAtlas.name);
            Assert.True(SpriteAtlasManager.spriteAtlasDic.ContainsKey("chara_01_face_Atlas"));
        }

        [Fact]
        public void ABundleWhoseManifestHashChangedIsDownloadedAgain()
        {
            RunToNextScene();
            downloads.Clear();
            var get = Server.Story["assetbundle/get"];
            Server.Story["assetbundle/get"] = (form, t) =>
            {
                var reply = get(form, t);
                if (form["fileName"] is "ui" or "bgm") reply["bundles"][form["fileName"] == "ui" ? "ui_item" : "bgm_title"] = "changed";
                return reply;
            };
            RunToNextScene();
            Assert.Equal(new[] { "bgm/bgm_title", "ui/ui_item" }, downloads.OrderBy(d => d));
        }

        [Fact]
        public void AnUnfinishedPrologueIsStartedAndGoesToMainElseTop()
        {
            Assert.Equal("PrivacyPolicy", RunToNextScene());
            Assert.Equal("Main", RunToNextScene());
            Assert.True(NBPTMainSystem.isPrologue);
            Assert.Equal(1, NBPTMainSystem.scenarioStart.routeChoice);
            Assert.Equal("prologue_01", (string)Server.StoryUser(token)["stories"]["prologue_story_1"]["currentScenarioID"]);

            // Two status entries of the prologue: it is started once.
            var status = Server.Story["user/status"];
            Server.Story["user/status"] = (form, t) =>
            {
                var reply = status(form, t);
                var entries = reply["scenarioStatus"].AsArray();
                entries.Add(entries.First(e => (string)e["storyID"] == "prologue_story_1").DeepClone());
                return reply;
            };
            var start = Server.Story["user/scenario/start"];
            int starts = 0;
            Server.Story["user/scenario/start"] = (form, t) => { starts++; return start(form, t); };
            Assert.Equal("Main", RunToNextScene());
            Assert.Equal(1, starts);
            PlayerPrefs.SetInt("nbpt_prologue", 1);
            Assert.Equal("Top", RunToNextScene());
        }

        [Fact]
        public void AFailedListOrManifestRequestIsRetried()
        {
            var get = Server.Story["assetbundle/get"];
            int uiManifests = 0;
            Server.Story["assetbundle/get"] = (form, t) => form["fileName"] == "ui" && uiManifests++ == 0 ? throw new GameServer.ApiError(500, "busy") : get(form, t);
            var list = Server.Story["assetbundle/list"];
            Server.Story["assetbundle/list"] = (form, t) => throw new GameServer.ApiError(500, "busy");
            Launch(token);
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.networkConnectionIsRequiredForGameProgress), WaitDialog("OK"));
            Server.Story["assetbundle/list"] = list;
            Answer("OK", "OK");
            StepUntil(() => Active == "PrivacyPolicy", 3000);
            Assert.Equal(2, uiManifests);
            Assert.NotNull(MyAssetBundleManager.assetBundleManifestDic_UI);
        }

        [Fact]
        public void TheNextSceneWaitsForTheStoreWithAnOkDialogThenConfirmsThePendingPurchase()
        {
            // No products: the store cannot be set up, so Loading holds the next scene.
            Server.State["storeItems"] = new JsonArray();
            UnityPurchasing.StandInPending.Add("gem_pack_10");
            Launch(token);
            Assert.Equal(Etc(SystemTextManager.systemTextJson.etc.couldNotInitializeStoreInformation), WaitDialog("OK"));
            Assert.Equal("DownloadAssets", Active);
            // The store can be set up now (the stand-in's fails only without products); the retry after OK sets it up and
            // the purchase it still holds is confirmed before the scene shows.
            NBPTMainSystem.purchaser.ConsumableProducts = new[] { new Purchaser.PurchaseProduct { UnityProductId = "gem_pack_10" } };
            Answer("OK", "OK");
            StepUntil(() => Active == "PrivacyPolicy");
            Assert.Empty(UnityPurchasing.StandInPending);
        }
    }
}
