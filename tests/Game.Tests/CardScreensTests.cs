// The card screens through their own buttons: a deck slot swapped, a ten-draw revealed, a fusion, a limit
// break and a sale; then the material rules (locked and deck cards left out, ten at most, limit break's one material
// of the same card), the list filters and the sort buttons.
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    /// <summary>
    /// Each test starts from a player whose data statics the base class has cleared. The helpers
    /// find a select scene's list cells by path and tap them by user card id rather than by
    /// position, so they keep working when the sort order changes.
    /// </summary>
    public class CardScreensTests : CardUserHarness
    {
        /// <summary>
        /// These are the exact card image colours the gacha reveal uses for a card of rarity above
        /// 2 (Gold) and for any other card (Grey), compared with Assert.Equal.
        /// </summary>
        private static readonly Color Gold = new Color(1f, 0.75f, 0f, 1f), Grey = new Color(0.55f, 0.55f, 0.55f, 1f);

        /// <summary>
        /// Every test begins with sort_type 2, sort_updown 0 and show_type 0 on all four screens.
        /// </summary>
        public CardScreensTests() { ResetSort(); }

        public override void Dispose()
        {
            // The base class is disposed first, and the sort is reset after it, so a test that
            // changed the sort leaves none of it behind for the next test.
            base.Dispose();
            ResetSort();
        }

        // The screens keep the chosen sort in statics (they carry over between scenes, so between tests).
        private static void ResetSort()
        {
            // The fields are private and static, so they are found by name through reflection;
            // GetField returns null for a missing name, and SetValue would then throw when the
            // class is built.
            foreach (Type type in new[] { typeof(DeckManager), typeof(MixManager), typeof(LimitBreakManager), typeof(CardSoldManager) })
                foreach (var (field, value) in new[] { ("sort_type", 2), ("sort_updown", 0), ("show_type", 0) })
                    type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
        }

        // Logs in through the title (the new user's six cards, nine decks of cards 1-4); a change to the server's user
        // is then fetched with Home so the client sees it.
        private JsonObject LogIn(Action<JsonObject> change = null)
        {
            // The title chain must reach Mypage first, because ServerUser matches the server's
            // record on the client's user_id.
            TitleChain();
            JsonObject user = ServerUser();
            // With no change given, the data loaded at login is used as it stands, with no second
            // request.
            if (change != null) { change(user); FetchHome(); }
            return user;
        }

        /// <summary>
        /// This matches the user card's own "id", not its master card_id. SingleOrDefault gives
        /// null once a card has been sold or used up, which the fusion, limit break and sale tests
        /// check for.
        /// </summary>
        private static JsonNode Card(JsonObject user, int id) => user["user_card"].AsArray().SingleOrDefault(c => (int)c["id"] == id);

        // The shown input cells of a select scene's list, in screen order.
        private static Transform[] Cells(string scene)
        {
            // GameObject.Find gives null until the scene has built its list, so Cells returns an
            // empty array rather than throwing, and StepUntil can poll it.
            GameObject content = GameObject.Find(scene + "/Panel/InputLayer/List/Content");
            // Content holds rows and each row holds cells, so the rows are flattened in order;
            // inactive cells are dropped so only cells that show a card are counted.
            return content == null ? new Transform[0] : content.transform.Cast<Transform>().SelectMany(row => row.Cast<Transform>()).Where(c => c.gameObject.activeSelf).ToArray();
        }

        /// <summary>
        /// The card id is read from the long-press component that every input cell carries.
        /// </summary>
        private static int[] Listed(string scene) => Cells(scene).Select(c => c.GetComponent<CardListLongPressEvent>().GetId()).ToArray();

        /// <summary>
        /// First throws when the card is not listed, so tapping a card the screen left out fails
        /// the test at once.
        /// </summary>
        private static Transform Cell(string scene, int id) => Cells(scene).First(c => c.GetComponent<CardListLongPressEvent>().GetId() == id);

        // The colour of the visible cell showing that card (grey = picked).
        private static Color Colour(string scene, int id) => GameObject.Find(Player.Host.PathOf(Cell(scene, id)).Replace("/InputLayer/", "/Layer/")).GetComponent<Image>().color;

        private void Open(string scene, string select)
        {
            Run("scene " + scene);
            // Open waits for at least one cell, so it suits only scenes whose list starts out with
            // cards in it.
            StepUntil(() => Cells(select).Any());
        }

        private void Tap(string scene, params int[] ids)
        {
            // The cards are clicked in the order given, which matters where picks are capped (ten
            // for fusion and sale, one for limit break).
            foreach (int id in ids) Click(Player.Host.PathOf(Cell(scene, id)));
        }

        [Fact]
        public void ADeckSlotSwappedIsStoredAndShownAfterHome()
        {
            // Deck 2 holds cards 5 and 6: deck 1's list still offers them, leaving out only deck 1's cards.
            JsonObject user = LogIn(u => { Deck(u, 2)["card_id1"] = 5; Deck(u, 2)["card_id2"] = 6; });
            // This is deck 1's first slot on the visible layer; clicks go to its twin under
            // InputLayer.
            string slot = "DeckOrganization_DeckSelect/Panel/Layer/Decks/Content/Deck0/card_id1";
            Run("scene DeckOrganization");
            StepUntil(() => Shown(slot + "/Text"));
            // The slot's sprite is named by the master card id; user card 1 is master card 100101.
            Assert.Equal("100101", GameObject.Find(slot).GetComponent<Image>().sprite.name);
            // The input list's scrollbar moves the visible list's, with no fault in the frames that follow.
            var log = new System.IO.StringWriter();
            // Only what the engine logs from here on is checked, so anything logged at login does
            // not count.
            EngineHost.Log = log;
            Scrollbar Bar(string layer) => GameObject.Find("DeckOrganization_DeckSelect/Panel/" + layer + "/Decks/Scrollbar").GetComponent<Scrollbar>();
            Bar("InputLayer").value = 0.5f;
            EngineHost.Step(2);
            // The visible scrollbar must take exactly 0.5 within the two frames stepped.
            Assert.Equal(0.5f, Bar("Layer").value);
            Assert.DoesNotContain("ByPassScrollView", log.ToString());
            Run("click " + slot.Replace("/Layer/", "/InputLayer/"));
            StepUntil(() => Cells("DeckOrganization_CardSelect").Any());
            // Deck 1's cards 1 to 4 are left out, while 5 and 6 stay listed even though deck 2
            // holds them. With the default sort, 6 comes before 5.
            Assert.Equal(new[] { 6, 5 }, Listed("DeckOrganization_CardSelect"));
            // A refused swap leaves the list to choose again.
            RefuseOnce("Deck_Set", () => Tap("DeckOrganization_CardSelect", 5));
            Tap("DeckOrganization_CardSelect", 6);
            StepUntil(() => Shown(slot + "/Text"));
            // Only slot 1 changes on the server; slots 2 to 4 keep cards 2, 3 and 4.
            Assert.Equal(new[] { 6, 2, 3, 4 }, Enumerable.Range(1, 4).Select(i => (int)Deck(user, 1)["card_id" + i]));
            // user_deck[0] on the client is the deck with deck_id 1.
            Assert.Equal(6, UserDataController.userPlayData.user_deck[0].card_id1);
            Assert.Equal("300102", GameObject.Find(slot).GetComponent<Image>().sprite.name);
            // Placing card 6 in deck 1 leaves deck 2's own slot untouched.
            Assert.Equal(5, (int)Deck(user, 2)["card_id1"]);
        }

        [Fact]
        public void TenDrawsAreAddedThenRevealedInTheirRarityColoursAndListed()
        {
            JsonObject user = LogIn();
            Run("scene Gacha");
            // The first Draw10 is refused; the second click is the draw that counts.
            RefuseOnce("Gacha_Draw", () => Run("click Gacha/Panel/Draw10"));
            Run("click Gacha/Panel/Draw10");
            StepUntil(() => Active == "Gacha_Show", 1200);
            // A new user holds six cards, so the ten drawn are the server's cards after the sixth.
            int[] drawn = user["user_card"].AsArray().Skip(6).Select(c => (int)c["card_id"]).ToArray();
            int[] rarity = drawn.Select(id => CardDataManager.mstCard.mst_card.Single(m => m.card_id == id).rarity).ToArray();
            Assert.Equal(10, drawn.Length);
            // The client's list holds 6 + 10 = 16 cards.
            Assert.Equal(16, UserDataController.userPlayData.user_card.Count);
            Assert.Equal(drawn.Select(id => id.ToString()), GachaManager.ResultCardIllust);
            // A name stays plain up to rarity 2, is wrapped in a yellow colour tag at rarity 3 and
            // a red one above; for example, id 123 at rarity 4 gives <color=red>123</color>.
            Assert.Equal(drawn.Select((id, i) => rarity[i] <= 2 ? id.ToString() : "<color=" + (rarity[i] == 3 ? "yellow" : "red") + ">" + id + "</color>"), GachaManager.resultcard);
            Text name = GameObject.Find("Gacha_Show/Name").GetComponent<Text>();
            Text result = GameObject.Find("Gacha_Show").transform.Find("Result").GetComponent<Text>();
            Image card = GameObject.Find("Gacha_Show/Card").GetComponent<Image>();
            var effect = UnityEngine.Object.FindObjectOfType<Script_SpriteStudio_Root>();
            StepUntil(() => name.text == GachaManager.resultcard[0], 1200);
            // Only the first card is revealed at this point, so its colour depends on its own
            // rarity alone.
            Assert.Equal(rarity[0] > 2 ? Gold : Grey, card.color);
            Assert.Equal(drawn[0].ToString(), GameObject.Find("Gacha_Show/Illust").GetComponent<Image>().sprite.name);
            Assert.True(effect.AnimationCheckPlay() && !effect.FlagHideForce);
            // A tap lists the common cards without revealing them, up to the next rare one, which turns gold.
            int rare = Array.FindIndex(rarity, 1, r => r > 2);
            EngineHost.Press("Mouse0");
            StepUntil(() => name.text == GachaManager.resultcard[rare], 3000);
            Assert.Equal(Gold, card.color);
            // Every name up to and including the rare one is listed, each followed by a newline.
            Assert.Equal(string.Concat(GachaManager.resultcard.Take(rare + 1).Select(r => r + "\n")), result.text);
            Run("click Gacha_Show/Skip");
            StepUntil(() => Shown("Gacha_Show/Return"), 3000);
            // Skip lists all ten names, each followed by a newline.
            Assert.Equal(string.Concat(GachaManager.resultcard.Select(r => r + "\n")), ShownText("Gacha_Show/Result"));
            Assert.True(effect.FlagHideForce && !effect.AnimationCheckPlay());
            Run("click Gacha_Show/Return");
            // Return changes the active scene with no frames stepped.
            Assert.Equal("Gacha", Active);
        }

        [Fact]
        public void FusingTwoMaterialsRaisesTheBaseExpAndLevel()
        {
            JsonObject user = LogIn();
            Open("CardMix", "CardMix_CardSelect");
            // The ids are sorted because only the set of ids is checked here, not the sort.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Listed("CardMix_CardSelect").OrderBy(id => id));
            Tap("CardMix_CardSelect", 1);
            StepUntil(() => Cells("CardMix_MaterialSelect").Any());
            // The base, card 1, starts at Lv 1.
            Assert.Equal("Lv : 1", ShownText("CardMix_MaterialSelect/Panel/Lv"));
            Tap("CardMix_MaterialSelect", 5, 6);
            // A refused fusion leaves the button working; a reply without the card array goes on.
            RefuseOnce("Card_Mix", () => Run("click CardMix_MaterialSelect/Panel/Decide"));
            var mix = Server.Card["Card_Mix"];
            // The wrapped handler still changes the server's state through the saved handler, but
            // its reply is an empty object.
            Server.Card["Card_Mix"] = req => { mix(req); return new JsonObject(); };
            Run("click CardMix_MaterialSelect/Panel/Decide");
            // 50 exp per material rarity (2 + 3), a level per 100.
            StepUntil(() => ShownText("CardMix_MaterialSelect/Panel/EXP") == "EXP : 250");
            // From Lv 1, 250 exp passes 100 and 200, which gives Lv 3.
            Assert.Equal("Lv : 3", ShownText("CardMix_MaterialSelect/Panel/Lv"));
            Assert.Equal(250, (int)Card(user, 1)["exp"]);
            // The ?? gives null only when both materials are gone from the server.
            Assert.Null(Card(user, 5) ?? Card(user, 6));
            // Cards 2 to 4 are in the decks and 5 and 6 were used up, so no material is left to
            // list.
            Assert.Empty(Listed("CardMix_MaterialSelect"));
        }

        [Fact]
        public void ALimitBreakWithTheFreeCopyRaisesTheBase()
        {
            // Card 5 takes every deck's second slot, which takes card 2, the same master card as
            // 1, out of all decks so it can be a material.
            JsonObject user = LogIn(u => { foreach (JsonNode deck in u["user_deck"].AsArray()) deck["card_id2"] = 5; });
            Open("LimitBreak", "LimitBreak_CardSelect");
            Tap("LimitBreak_CardSelect", 1);
            StepUntil(() => Cells("LimitBreak_MaterialSelect").Any());
            Assert.Equal("限界突破 : 0", ShownText("LimitBreak_MaterialSelect/Panel/LimitBreak"));
            Tap("LimitBreak_MaterialSelect", 2);
            RefuseOnce("Card_LimitBreak", () => Run("click LimitBreak_MaterialSelect/Panel/Decide"));
            Run("click LimitBreak_MaterialSelect/Panel/Decide");
            StepUntil(() => ShownText("LimitBreak_MaterialSelect/Panel/LimitBreak") == "限界突破 : 1");
            Assert.Equal(1, (int)Card(user, 1)["limitbreak"]);
            // The material is removed from the server.
            Assert.Null(Card(user, 2));
        }

        [Fact]
        public void SellingTwoCardsRaisesTheMoneyShown()
        {
            JsonObject user = LogIn();
            Open("Sold", "Sold_CardSelect");
            // A new user starts with 1000 money.
            Assert.Equal("Money : 1000", ShownText("Sold_CardSelect/Panel/Money"));
            Tap("Sold_CardSelect", 6, 5);
            Run("click Sold_CardSelect/Panel/Decide");
            // 100 per rarity (3 + 2).
            StepUntil(() => ShownText("Sold_CardSelect/Panel/Money") == "Money : 1500");
            // 1000 + 100 × (3 + 2) = 1500, also on the server.
            Assert.Equal(1500, (int)user["user_data"]["money"]);
            Assert.Equal(new[] { 1, 2, 3, 4 }, user["user_card"].AsArray().Select(c => (int)c["id"]));
            // The remaining cards 1 to 4 are in the decks, so nothing is left for sale.
            Assert.Empty(Listed("Sold_CardSelect"));
        }

        [Fact]
        public void ACardLockedFromTheSalePopUpAndThenChosenIsNotSold()
        {
            JsonObject user = LogIn();
            Open("Sold", "Sold_CardSelect");
            // A hold of 61 frames, one more than the long press's 60, opens the pop-up.
            Run("hold " + Player.Host.PathOf(Cell("Sold_CardSelect", 6)) + " 61");
            Click("Sold_CardSelect/PopUp/Lock");
            // The wait covers both the server's flag and the client's refreshed data, so the sale
            // below sees the lock.
            StepUntil(() => (int)Card(user, 6)["lock_flg"] == 1 && UserDataController.userPlayData != null && !UserDataController.isProcessing);
            // Card 6 is still in the list and is tapped anyway.
            Tap("Sold_CardSelect", 6, 5);
            Run("click Sold_CardSelect/Panel/Decide");
            // Only card 5 (rarity 2) is sold.
            StepUntil(() => ShownText("Sold_CardSelect/Panel/Money") == "Money : 1200");
            Assert.NotNull(Card(user, 6));
        }

        [Fact]
        public void SaleAndFusionListsLeaveOutLockedAndDeckCardsAndTakeTenAtMost()
        {
            // Eleven more copies of card 6; card 5 locked and levelled up, so the sorted list no longer lines up with
            // the data order.
            JsonObject user = LogIn(u =>
            {
                // Each copy is a deep clone of card 6 with a new id, so all eleven share card 6's
                // master card and rarity.
                for (int id = 100; id <= 110; id++) { JsonNode copy = Card(u, 6).DeepClone(); copy["id"] = id; u["user_card"].AsArray().Add(copy); }
                Card(u, 5)["lock_flg"] = 1;
                Card(u, 5)["lv"] = 9;
            });
            // Twelve ids: 6, then 100 to 110.
            int[] free = new[] { 6 }.Concat(Enumerable.Range(100, 11)).ToArray();
            Open("Sold", "Sold_CardSelect");
            Assert.Equal(free, Listed("Sold_CardSelect").OrderBy(id => id));
            Tap("Sold_CardSelect", free);
            // All twelve were tapped in order, and exactly ten ended up grey.
            Assert.Equal(10, free.Count(id => Colour("Sold_CardSelect", id) == Color.gray));
            Assert.Equal(Color.white, Colour("Sold_CardSelect", free[11]));
            // A second tap drops a pick, which makes room again.
            Tap("Sold_CardSelect", free[0], free[11]);
            Assert.Equal(Color.white, Colour("Sold_CardSelect", free[0]));
            Assert.Equal(Color.gray, Colour("Sold_CardSelect", free[11]));
            Open("CardMix", "CardMix_CardSelect");
            Tap("CardMix_CardSelect", 6);
            StepUntil(() => Cells("CardMix_MaterialSelect").Any());
            // Base 6 itself is left out of its own materials, so ids 100 to 110 remain.
            Assert.Equal(free.Skip(1), Listed("CardMix_MaterialSelect").OrderBy(id => id));
            Tap("CardMix_MaterialSelect", free.Skip(1).ToArray());
            Run("click CardMix_MaterialSelect/Panel/Decide");
            // Eleven copies were tapped, but ten rarity-3 materials at 50 each give 1500.
            StepUntil(() => ShownText("CardMix_MaterialSelect/Panel/EXP") == "EXP : 1500");
            // Only 110, the last copy tapped, is left unused.
            Assert.Equal(new[] { 110 }, user["user_card"].AsArray().Select(c => (int)c["id"]).Where(id => id >= 100));
        }

        [Fact]
        public void LimitBreakListsBasesWithACopyAndTakesOneFreeMaterialOfTheSameCard()
        {
            // Card 100101: 1 (in the decks), 2 (taken out of them), 100 (free) and 101 (locked); the others are single.
            LogIn(u =>
            {
                // Copies 100 and 101 of card 1 give master card 100101 four user cards.
                foreach (int id in new[] { 100, 101 }) { JsonNode copy = Card(u, 1).DeepClone(); copy["id"] = id; u["user_card"].AsArray().Add(copy); }
                Card(u, 101)["lock_flg"] = 1;
                foreach (JsonNode deck in u["user_deck"].AsArray()) deck["card_id2"] = 5;
            });
            Open("LimitBreak", "LimitBreak_CardSelect");
            // Only cards that have another copy are offered as bases, including the deck card 1
            // and the locked card 101; cards 3 to 6 are single.
            Assert.Equal(new[] { 1, 2, 100, 101 }, Listed("LimitBreak_CardSelect").OrderBy(id => id));
            Tap("LimitBreak_CardSelect", 1);
            StepUntil(() => Cells("LimitBreak_MaterialSelect").Any());
            // For base 1, deck cards and locked cards are left out, leaving 2 and 100.
            Assert.Equal(new[] { 2, 100 }, Listed("LimitBreak_MaterialSelect").OrderBy(id => id));
            Tap("LimitBreak_MaterialSelect", 2, 100);
            // Only one material is taken, so 100, tapped second, stays unpicked.
            Assert.Equal(new[] { Color.gray, Color.white }, new[] { 2, 100 }.Select(id => Colour("LimitBreak_MaterialSelect", id)));
            Tap("LimitBreak_MaterialSelect", 2);
            // With the one pick dropped, Decide cannot be pressed.
            Assert.False(GameObject.Find("LimitBreak_MaterialSelect/Panel/Decide").GetComponent<Button>().interactable);
        }

        [Fact]
        public void SortButtonsApplyCancelAndFlipTheList()
        {
            LogIn();
            Open("CardMix", "CardMix_CardSelect");
            string sort = "CardMix_CardSelect/Panel/Sort/";
            // SortType0 only sets a pending choice; Apply re-sorts the list.
            Run("click " + sort + "SortType0");
            Run("click " + sort + "Apply");
            // By rarity, then chara and card: 1 and 2 are the same card.
            int[] byRarity = Listed("CardMix_CardSelect");
            // The order of the first two cells, cards 1 and 2, is not checked.
            Assert.Equal(new[] { 3, 4, 5, 6 }, byRarity.Skip(2));
            Run("click " + sort + "UpDown");
            Assert.Equal("降順", ShownText(sort + "UpDown/Text"));
            // UpDown reverses the list at once, with no Apply.
            Assert.Equal(byRarity.Reverse(), Listed("CardMix_CardSelect"));
            // A pending choice cancelled: the applied type's button is off again, the pending one on.
            Run("click " + sort + "SortType3");
            Run("click " + sort + "Cancel");
            Assert.Equal(new[] { false, true }, new[] { "SortType0", "SortType3" }.Select(b => GameObject.Find(sort + b).GetComponent<Button>().interactable));
            // Only "all" fills cells.
            Run("click " + sort + "ShowType1");
            Run("click " + sort + "Apply");
            // The list is asserted empty with show_type 1 applied.
            Assert.Empty(Listed("CardMix_CardSelect"));
        }

        [Fact]
        public void ASaleListFlippedToDescendingStaysDescendingWithItsPickWhenSortedAgain()
        {
            LogIn();
            Open("Sold", "Sold_CardSelect");
            // With the default sort, the sale list shows 6 before 5.
            Assert.Equal(new[] { 6, 5 }, Listed("Sold_CardSelect"));
            string sort = "Sold_CardSelect/Panel/Sort/";
            Run("click " + sort + "UpDown");
            Tap("Sold_CardSelect", 5);
            // Apply re-sorts with the flip kept, and the pick on card 5 survives.
            Run("click " + sort + "Apply");
            Assert.Equal("降順", ShownText(sort + "UpDown/Text"));
            Assert.Equal(new[] { 5, 6 }, Listed("Sold_CardSelect"));
            Assert.Equal(new[] { Color.gray, Color.white }, new[] { 5, 6 }.Select(id => Colour("Sold_CardSelect", id)));
        }

        [Fact]
        public void TheReturnButtonGoesBackToTheScreenThatOpenedItAndHidesWithNoneRecorded()
        {
            // The chain ends on Mypage, whose Sold button then records Mypage as the screen to
            // return to.
            TitleChain();
            Click("Canvas/Panel/Sold");
            StepUntil(() => Cells("Sold_CardSelect").Any());
            Click("Sold/Panel/ReturnButton");
            StepUntil(() => Active == "Mypage" && !Shown("Sold_CardSelect"));
            // A scene opened by command records no opener.
            Open("Sold", "Sold_CardSelect");
            Assert.False(Shown("Sold/Panel/ReturnButton"));
        }
    }
}
