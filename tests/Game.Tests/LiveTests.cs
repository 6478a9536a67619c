// Lives and training: a live played with boost after a deck card swap, its rewards and NextCall; the
// offline live; training rounds; the stages unlocked by rank, the expected points and the training's last round.
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class LiveTests : CardUserHarness
    {
        /// <summary>
        /// The server's user as ServerUser returned it when Open ran; tests change it before or
        /// during a run and read the game's results back from it.
        /// </summary>
        private JsonObject user;

        /// <summary>
        /// The live and training statics outlive a test, so each test starts from boost 1, no
        /// pending UI change or scene cancel, no kept offline totals and the first deck.
        /// </summary>
        public LiveTests()
        {
            LiveManager.boost = 1;
            LiveManager.forceChangeUIFlag = TrainingManager.forceChangeUIFlag = false;
            CommonUI.changeUI_flag = CommonUI.waitChangeUI = CommonUI.forceCancelNextScene = false;
            // The offline live keeps each below-the-line total here by live number; OfflineLive
            // reads slots 0 and 4.
            _LiveManager.liveResultSumPointList.Clear();
            _LiveManager.deckNo = 0;
        }

        // Logs in through the card title (the player's data with its nine decks), then opens the scene ("Live",
        // "Training") up to its stage list, after prepare has changed the server's user.
        private void Open(string scene, System.Action prepare = null)
        {
            TitleChain();
            user = ServerUser();
            // prepare runs after the user is fetched and before the scene loads, so its changes
            // are in place when the scene first asks the server.
            prepare?.Invoke();
            Run("scene " + scene);
            StepUntil(() => Shown(scene + "_Select/Show/TargetContent/LiveStageSelectObj0"));
        }

        /// <summary>
        /// Unlike Run("click ..."), this asserts that the click was handled and then steps until
        /// the next screen's path exists.
        /// </summary>
        private void Click(string path, string until)
        {
            Click(path);
            StepUntil(() => Shown(until));
        }

        [Fact]
        public void LiveWithBoost3AfterACardSwapClearsByItsScoreAndAddsTheRewards()
        {
            const string ready = "Live_GettingReady/Show/", deck1 = "Live_GettingReady/Show/Deck0/Card1/Text";
            // An event live scored on an earlier day is reset by Live_Home.
            Open("Live", () => user["live_data"]["101"] = new JsonObject { ["lv"] = 1, ["score_total"] = 700, ["status"] = 0, ["date"] = "2000-01-01" });
            // The earlier-day event live is gone from the server's user once the scene has opened.
            Assert.False(user["live_data"].AsObject().ContainsKey("101"));

            Click("Live_Select/Show/Scroll/ThisContent/LiveStageSelectObj0/Button", deck1);
            Run("click " + ready + "Boost3");
            Assert.Equal("LP-2", ShownText("Live_GettingReady/boostText"));
            // Slot Card1 of the first deck on screen opens the card select; picking Card1 there
            // puts card 5 into card_id1 of the server's deck 1.
            Click(ready + "Deck0/Card1", "Live_CardSelect/Show/ThisContent/charaLine0/Card1");
            Run("click Live_CardSelect/Show/ThisContent/charaLine0/Card1");
            StepUntil(() => ShownText(deck1) == "400\n101");
            Assert.Equal(5, (int)Deck(user, 1)["card_id1"]);
            // The four slots give 52 + 40 + 40 + 52 = 184, and boost 3 makes 552, which the ready
            // screen, the main screen's sum and the server's score_total all show.
            const int score = (52 + 40 + 40 + 52) * 3; // 400101 in the place of 100101, with 100101, 200101, 300101
            Assert.Equal("想定獲得pt : " + score, ShownText("Live_GettingReady/ResultText"));

            Run("click " + ready + "DecideButton");
            // 552 is over the clear line of 300, so the live is cleared.
            StepUntil(() => ShownText("Live_Main/ResultText") == "達成");
            Assert.Equal(score, (int)user["live_data"]["1"]["score_total"]);
            Assert.Equal("合計獲得ポイント：" + score, ShownText("Live_Main/SumResultText"));
            Assert.Equal("クリアライン：300", ShownText("Live_Main/ClearLineText"));
            // The result screen lists the rewards; money reaches 1100 after the +100, and card
            // 100101 is appended to user_card.
            Click("Live_Main/Show/EndButton", "Live_Result/Show/Item1");
            Assert.Equal("+ 10 pt", ShownText("Live_Result/music_ptText"));
            Assert.Equal("+ 100 money", ShownText("Live_Result/money_ptText"));
            Assert.Equal(1100, (int)user["user_data"]["money"]);
            Assert.Equal(100101, (int)user["user_card"].AsArray().Last()["card_id"]);

            // NextCall sends no deck, live or boost: the server plays the same live again.
            Run("click Live_Result/Show/NextButton");
            // The same 552 is added again, so the server's total becomes 1104, and then the game's
            // copy catches up.
            StepUntil(() => (int)user["live_data"]["1"]["score_total"] == 2 * score);
            StepUntil(() => LiveManager.getLive.live.my_data.score_total == 2 * score);
        }

        [Fact]
        public void OfflineLiveAddsTheDeckTimesBoostAndClearsAtItsLine()
        {
            // No login: the offline live works from Boot alone, with the live chosen by number
            // before its scene loads.
            Boot();
            _LiveManager.SetLiveNo(0);
            Run("scene Live_Start");
            Assert.Equal("ライブ1", ShownText("Live_Start/Show/LiveName"));
            Assert.Equal("クリアライン 4000", ShownText("Live_Start/clearLine"));
            Assert.Equal("獲得想定 11424", ShownText("Live_Start/resultPoint"));
            Run("click Live_Start/Show/Right");
            Run("click Live_Start/Show/Boost2");
            // Right moves to the next deck and Boost2 doubles it: 26842 is 2 × 13421, not 2 ×
            // 11424.
            Assert.Equal("獲得想定 26842", ShownText("Live_Start/resultPoint"));
            Run("click Live_Start/Show/StartButton");
            StepUntil(() => ShownText("LiveResult/ResultText") == "達成");
            Assert.Equal("合計獲得ポイント：26842", ShownText("LiveResult/SumResultText"));
            // A cleared live's kept total goes back to 0.
            Assert.Equal(0, _LiveManager.liveResultSumPointList[0]);

            // Below the line the total is kept for the next try.
            _LiveManager.SetLiveNo(4);
            Run("scene Live_Start");
            // 11424 is under live 4's clear line of 45000, so it stays in slot 4.
            Run("click Live_Start/Show/StartButton");
            StepUntil(() => ShownText("LiveResult/ResultText") == "未達成");
            Assert.Equal("クリアライン：45000", ShownText("LiveResult/ClearLineText"));
            Assert.Equal(11424, _LiveManager.liveResultSumPointList[4]);
        }

        [Fact]
        public void TrainingRoundsRaiseExpAndTrustAfterACardSwap()
        {
            const string deck = "Training_DeckSelect/Show/";
            Open("Training");
            Click("Training_Select/Show/Scroll/ThisContent/LiveStageSelectObj0/Button", deck + "Deck0/Card2/Text");
            Click(deck + "Deck0/Card2", "Training_CardSelect/Show/ThisContent/charaLine0/Card0");
            // After a refused swap the next choice is the one sent.
            RefuseOnce("Deck_Set", () => Run("click Training_CardSelect/Show/ThisContent/charaLine0/Card1"));
            // Only this second choice reaches the deck: card 6 in slot 2, shown as 300 and 102.
            Run("click Training_CardSelect/Show/ThisContent/charaLine0/Card0");
            StepUntil(() => ShownText(deck + "Deck0/Card2/Text") == "300\n102");
            Assert.Equal(6, (int)Deck(user, 1)["card_id2"]);

            Run("click " + deck + "DecideButton");
            StepUntil(() => ShownText("Training_Main/trainingMainText")?.StartsWith("練習 1 回目、開始\nEXPを 30 獲得\n") == true);
            // Four result lines fill a page: Next shows the rest, then sends the next round.
            Assert.Equal(5, ShownText("Training_Main/trainingMainText").Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Length);
            // The first Next shows the rest of round 1: one trust line for a card id, then the
            // tension line.
            Run("click Training_Main/Show/NextButton");
            Assert.Matches("^\\d+ の信頼度が 1 上がった\nテンションが", ShownText("Training_Main/trainingMainText"));
            // The second Next sends round 2.
            Run("click Training_Main/Show/NextButton");
            StepUntil(() => ShownText("Training_Main/trainingMainText")?.StartsWith("練習 2 回目") == true);
            // Two rounds at 30 EXP each give 60.
            Assert.Equal(60, (int)user["user_data"]["exp"]);
            // Only the card now in the deck gains trust, one per round; card 2, swapped out before
            // round 1, stays at 0.
            Assert.Equal(2, (int)user["user_card"].AsArray().Single(c => (int)c["id"] == 6)["trust"]);
            Assert.Equal(0, (int)user["user_card"].AsArray().Single(c => (int)c["id"] == 2)["trust"]);
        }

        [Fact]
        public void StagesAreListedUpToThePlayersRank()
        {
            Open("Live");
            Assert.Null(GameObject.Find("Live_Select/Show/TargetContent/LiveStageSelectObj1"));
            // The rank is raised in the game's own user data, not on the server, and each scene is
            // reopened so its list is built again with two stages.
            UserDataController.userPlayData.user_data.rank = 2;
            foreach (string scene in new[] { "Live", "Training" })
            {
                Run("scene " + scene);
                StepUntil(() => Shown(scene + "_Select/Show/TargetContent/LiveStageSelectObj0"));
                Assert.Equal(new[] { "Street Live", "Hall Live" }, GameObject.Find(scene + "_Select/Show/TargetContent").GetComponentsInChildren<Text>().Select(t => t.text));
            }
        }

        [Fact]
        public void ExpectedPointsSumTheDecksCardsSlotBySlotTimesBoost()
        {
            // Deck 2: card 5 (400101, 52) in two slots, card 6 (300102, 108), an empty slot.
            Open("Live", () =>
            {
                // Deck 2 gets cards 5, 5, 6 and an empty slot, which adds nothing.
                for (int i = 1; i <= 4; i++) Deck(user, 2)["card_id" + i] = new[] { 5, 5, 6, 0 }[i - 1];
                FetchHome();
            });
            Click("Live_Select/Show/TargetContent/LiveStageSelectObj0/Button", "Live_GettingReady/Show/Deck0/Card1/Text");
            Assert.Equal("想定獲得pt : 172", ShownText("Live_GettingReady/ResultText"));
            // Boost10 is chosen on the first deck; Right then moves to deck 2, whose zero-based
            // number is 1.
            Run("click Live_GettingReady/Show/Boost10");
            Run("click Live_GettingReady/Show/Right");
            Assert.Equal(1, DeckManager.deckNo);
            // (2 × 52 + 108) × 10 = 2120.
            Assert.Equal("想定獲得pt : " + (2 * 52 + 108) * 10, ShownText("Live_GettingReady/ResultText"));
        }

        [Fact]
        public void TrainingsLastRoundGoesBackToTrainingAndATensionBonusToTheEventLive()
        {
            // Picks stage 0, keeps the shown deck and waits for round 1's text.
            void StartRun()
            {
                Click("Training_Select/Show/TargetContent/LiveStageSelectObj0/Button", "Training_DeckSelect/Show/DecideButton");
                Run("click Training_DeckSelect/Show/DecideButton");
                StepUntil(() => ShownText("Training_Main/trainingMainText")?.StartsWith("練習 1 回目") == true);
            }
            Open("Training");
            StartRun();
            // With progress set to 9 on the server, the round after round 1 comes back as round
            // 10.
            user["user_training"]["progress"] = 9;
            Run("click Training_Main/Show/NextButton");
            // The first Next shows the rest page and the second sends the next round.
            Run("click Training_Main/Show/NextButton");
            StepUntil(() => ShownText("Training_Main/trainingMainText")?.StartsWith("練習 10 回目") == true);
            Run("click Training_Main/Show/NextButton");
            Run("click Training_Main/Show/NextButton");
            Assert.Equal("練習終了\n", ShownText("Training_Main/trainingMainText"));
            Run("click Training_Main/Show/NextButton");
            StepUntil(() => Shown("Training_Select/Show/TargetContent/LiveStageSelectObj0"));
            // After the last round the server no longer holds user_training, and Next goes back to
            // the stage list.
            Assert.Null(user["user_training"]);

            // With tension 95, round 1's result shows a tension bonus, then an event live, and
            // Next opens the live stage list instead of another round.
            user["user_data"]["tension"] = 95;
            StartRun();
            Run("click Training_Main/Show/NextButton");
            Assert.Contains("テンションボーナスが発生\n", ShownText("Training_Main/trainingMainText"));
            Run("click Training_Main/Show/NextButton");
            Assert.Equal("イベントライブが発生！\n", ShownText("Training_Main/trainingMainText"));
            Run("click Training_Main/Show/NextButton");
            StepUntil(() => Shown("Live_Select/Show/TargetContent/LiveStageSelectObj0"));
        }
    }
}
