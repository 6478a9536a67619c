// The card game's title and server: the title chain (also with no events or issue notices, and after a refused
// request), the encrypted login, the player's data with the automatic decks, the card pop-up and lock, sorting a card
// list, the debug my-page, a missing reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;
    using UserCard = UserDataController.UserCard;

    /// <summary>
    /// The title and server chain is driven through the harness, while CardSortManager is called
    /// directly on cards built here.
    /// </summary>
    public class CardTests : CardUserHarness
    {
        /// <summary>
        /// The log is empty unless it is passed to TitleChain or set on EngineHost.
        /// </summary>
        private readonly StringWriter log = new StringWriter();

        private string[] LogLines()
        {
            // Lines are split on \n with \r trimmed, so whole-line Contains checks work with
            // either line ending.
            return log.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        }

        private static UserCard Card(int id, int cardId, int chara, int rarity, string created = "2019-04-01T00:00:00")
        {
            // Only the fields the sort reads are set; the shared default created time makes date
            // ties fall back.
            return new UserCard { id = id, card_id = cardId, chara_id = chara, rarity = rarity, created = created };
        }

        private static int[] Sorted(int sortType, int upDown, params UserCard[] cards)
        {
            // Sort reads the cards from the static userPlayData, so the cards under test replace
            // it; the harness clears it after each test.
            UserDataController.userPlayData = new UserDataController.GetUserPlayData { user_card = cards.ToList() };
            var userCard = new List<UserCard>();
            // SHOW_ALL keeps every card, and Sort fills the empty list that is passed to it.
            CardSortManager.Sort(sortType, (int)CardSortManager.SHOW_TYPE.SHOW_ALL, upDown, userCard);
            return userCard.Select(c => c.id).ToArray();
        }

        [Fact]
        public void TitleChainLoadsTheMasterAndTheUserThenGoesToMypage()
        {
            TitleChain(log);
            // The client's master holds as many cards as the server sent, with 100101 first.
            Assert.Equal(Server.State["card_master"].AsArray().Count, CardDataManager.mstCard.mst_card.Length);
            Assert.Equal(100101, CardDataManager.mstCard.mst_card[0].card_id);
            JsonObject user = ServerUser();
            Assert.Equal((string)user["verification_data"], UserDataController.getUserData.verification_data);
            // The device id is sixteen lowercase hex digits.
            Assert.Matches("^[0-9a-f]{16}$", (string)user["device_id"]);
            Assert.Contains("NoticeGet", LogLines());
            Assert.Equal(user["user_card"].AsArray().Count, UserDataController.userPlayData.user_card.Count);
        }

        [Fact]
        public void TheTitleGoesOnWithNoEventsOrIssueNoticesAndAfterARefusedRequest()
        {
            Server.State["card_events"].AsArray().Clear();
            JsonArray notices = Server.State["card_notices"].AsArray();
            // ToArray copies the matches, so removing notices does not change the sequence being
            // enumerated.
            foreach (JsonNode notice in notices.Where(n => (string)n["type"] == "issue").ToArray()) notices.Remove(notice);
            // Boot is called on its own because the server's state had to change before it.
            Boot();
            Run("scene Title2");
            // The first start tap is refused at ConstantList; the second one goes through.
            RefuseOnce("ConstantList", () => Click("Canvas/StartButton"));
            Click("Canvas/StartButton");
            ReachMypage();
        }

        [Fact]
        public void GachaDrawAddsTheDrawnCardsAndGoesOnToPushStart()
        {
            TitleChain(log);
            Run("scene Title2");
            UnityEngine.Object.FindObjectOfType<TopController>().GachaDraw(1, 10, 7);
            ReachMypage();
            // The server's record grows from six cards to sixteen.
            Assert.Equal(16, ServerUser()["user_card"].AsArray().Count);
            Assert.Equal(16, UserDataController.userPlayData.user_card.Count);
        }

        [Fact]
        public void HomeFromTheTitleGoesOnThroughTheNoticesToPushStart()
        {
            TitleChain(log);
            Run("scene Title2");
            // Only the lines Home logs are checked, not those from the first login.
            log.GetStringBuilder().Clear();
            UnityEngine.Object.FindObjectOfType<TopController>().Home();
            ReachMypage();
            // The user's created value is logged as a line of its own.
            Assert.Contains((string)ServerUser()["user_data"]["created"], LogLines());
            Assert.Contains("NoticeGet", LogLines());
        }

        [Fact]
        public void EncryptedLoginSendsTheDeviceAndLogsTheDecryptedUser()
        {
            Boot();
            EngineHost.Log = log;
            Run("scene Title2");
            Run("call TopController.Login2");
            StepUntil(() => log.ToString().Contains("decrypt:"));
            JsonObject user = Server.State["card_users"].AsArray().Single(u => (string)u["device_id"] == "createusertest").AsObject();
            // Substring(8) drops the eight characters of "decrypt:", leaving the JSON.
            string decrypted = LogLines().First(l => l.StartsWith("decrypt:")).Substring(8);
            Assert.Equal((string)user["verification_data"], (string)JsonNode.Parse(decrypted)["verification_data"]);
        }

        [Fact]
        public void HomeWithNoDecksMakesNineDecksOfTheFirstFourCardsOnce()
        {
            TitleChain(log);
            JsonObject user = ServerUser();
            JsonArray decks = user["user_deck"].AsArray();
            // Deck ids 1 to 9, in order.
            Assert.Equal(Enumerable.Range(1, 9), decks.Select(d => (int)d["deck_id"]));
            int[] firstFour = UserDataController.userPlayData.user_card.Take(4).Select(c => c.id).ToArray();
            // Every deck holds the user's first four cards, in card_id1 to card_id4.
            Assert.All(decks, d => Assert.Equal(firstFour, Enumerable.Range(1, 4).Select(i => (int)d["card_id" + i])));
            Assert.Equal(9, UserDataController.userPlayData.user_deck.Count(d => d.card_id4 == firstFour[3]));
            // With decks stored, Home makes none; a user with three cards gets none either.
            decks[0]["card_id1"] = firstFour[3];
            FetchHome();
            // The edit survives the next Home, so the stored decks were not rebuilt.
            Assert.Equal(firstFour[3], UserDataController.userPlayData.user_deck[0].card_id1);
            decks.Clear();
            while (user["user_card"].AsArray().Count > 3) user["user_card"].AsArray().RemoveAt(0);
            FetchHome();
            // With three cards, too few to fill a deck, Home stores no decks.
            Assert.Empty(user["user_deck"].AsArray());
        }

        [Fact]
        public void LongPressOpensTheCardAndLockTogglesAfterHome()
        {
            TitleChain(log);
            Run("scene Chara");
            // The test uses the third cell in the list's first line.
            GameObject cell = GameObject.Find("Canvas/CharaList/contentObj/charaLine0/Card2");
            CardListLongPressEvent press = cell.GetComponent<CardListLongPressEvent>();
            UserCard card = UserDataController.userPlayData.user_card.Single(c => c.id == press.GetId());
            press.OnPointerDown(null);
            // After 60 frames no pop-up is open yet; the next frame opens it.
            EngineHost.Step(60);
            Assert.Null(GameObject.Find("Canvas/PopUp"));
            EngineHost.Step();
            Assert.Equal(card.card_id.ToString(), Text("Canvas/PopUp/popNameText"));
            // The stats are shown in VO, GT, BA, DR order.
            Assert.Equal((card.vo + "," + card.gt + "," + card.ba + "," + card.dr), string.Join(",", new[] { "popVOText", "popGTText", "popBAText", "popDRText" }.Select(n => Text("Canvas/PopUp/" + n))));
            Image lockImage = GameObject.Find("Canvas/PopUp/Lock").GetComponent<Image>();
            Assert.Equal(Color.white, lockImage.color);
            // The first pass locks the card (yellow), the second unlocks it (white).
            foreach (int flag in new[] { 1, 0 })
            {
                Run("click Canvas/PopUp/Lock");
                StepUntil(() => !UserDataController.isProcessing && UserDataController.userPlayData != null && lockImage.color == (flag == 1 ? Color.yellow : Color.white));
                Assert.Equal(flag, (int)ServerUser()["user_card"].AsArray().Single(c => (int)c["id"] == card.id)["lock_flg"]);
                Assert.Equal(flag, UserDataController.userPlayData.user_card.Single(c => c.id == card.id).lock_flg);
                // The list cell is still there after the refresh.
                Assert.NotNull(GameObject.Find("Canvas/CharaList/contentObj/charaLine0/Card2"));
            }
        }

        [Fact]
        public void APressLetGoOrLeftBeforeSixtyFramesOpensNothing()
        {
            TitleChain(log);
            Run("scene Chara");
            CardListLongPressEvent press = GameObject.Find("Canvas/CharaList/contentObj/charaLine0/Card0").GetComponent<CardListLongPressEvent>();
            press.OnPointerDown(null);
            EngineHost.Step(40);
            press.OnPointerUp(null);
            EngineHost.Step();
            press.OnPointerDown(null);
            EngineHost.Step(40);
            // Leaving the cell at 40 frames, then 40 more (80 in all), still opens nothing, so
            // leaving cancels the count.
            press.OnPointerExit(null);
            EngineHost.Step(40);
            Assert.Null(GameObject.Find("Canvas/PopUp"));
        }

        [Fact]
        public void SortOrdersByEachKeyWithItsTieRules()
        {
            UserCard a = Card(1, 200102, 2, 3), b = Card(2, 100102, 1, 3), c = Card(3, 100101, 1, 3), d = Card(4, 400101, 4, 1);
            // Rarity 1 (d) comes first; the three rarity-3 cards follow by chara then card id (c,
            // b, a), giving 4, 3, 2, 1; upDown 1 reverses it.
            Assert.Equal(new[] { 4, 3, 2, 1 }, Sorted(0, 0, a, b, c, d));
            Assert.Equal(new[] { 1, 2, 3, 4 }, Sorted(0, 1, a, b, c, d));
            a.lv = b.lv = 2; c.lv = d.lv = 1;
            // Lower level first: level 1 gives c (100101) then d (400101), level 2 gives b
            // (100102) then a (200102).
            Assert.Equal(new[] { 3, 4, 2, 1 }, Sorted(2, 0, a, b, c, d));
            a.trust = c.trust = 5;
            // Ascending by trust then card id gives b, d, c, a; upDown 1 gives the reverse, 1, 3,
            // 4, 2.
            Assert.Equal(new[] { 1, 3, 4, 2 }, Sorted(1, 1, a, b, c, d));
            // Type 9 puts the cards in card id order (c, b, a, d) whatever the input order.
            Assert.Equal(new[] { 3, 2, 1, 4 }, Sorted(9, 0, d, a, b, c));
            Assert.Equal(new[] { 1, 2, 3, 4 }, Sorted(5, 0, a, b, c, d));
            // Date: a later year outranks month and day; the same millisecond falls back to card_id, not chara_id.
            UserCard late = Card(5, 100101, 9, 1, "2020-01-02T00:00:00"), early = Card(6, 400101, 1, 1, "2019-12-31T23:00:00");
            UserCard sameA = Card(7, 300101, 1, 1, "2019-06-01T10:00:00.500"), sameB = Card(8, 200101, 5, 1, "2019-06-01T10:00:00.500");
            // sameB (200101) comes before sameA (300101) at the same time, then early, then late;
            // early's month and day are above late's.
            Assert.Equal(new[] { 8, 7, 6, 5 }, Sorted(3, 0, late, early, sameA, sameB));
            Assert.Equal(new[] { 5, 6, 7, 8 }, Sorted(3, 1, late, early, sameA, sameB));
        }

        [Fact]
        public void MypageShowsTheUserAndItsGachaButtonLoadsGacha()
        {
            TitleChain(log);
            string shown = Run("show");
            Assert.Contains("MypageController/textUserId: User ID : " + UserDataController.getUserData.user_id, shown);
            Assert.Contains("MypageController/textUserName: User Name : " + (string)ServerUser()["user_data"]["name"], shown);
            Run("click Canvas/GachaButton");
            StepUntil(() => Active == "Gacha");
        }

        [Fact]
        public void ARefusedRequestLoadsError()
        {
            TitleChain(log);
            // A wrong verification_data makes the next request refused.
            UserDataController.getUserData.verification_data = "wrong";
            UserDataController.Instance.SendUserDataFunc();
            StepUntil(() => Active == "Error");
            Assert.Null(UserDataController.userPlayData);
            // The title chain then reaches Mypage again.
            Run("scene Title2");
            Click("Canvas/StartButton");
            ReachMypage();
        }
    }
}
