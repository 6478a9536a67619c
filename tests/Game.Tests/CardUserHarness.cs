using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Game.Tests
{
    // The card game's player, logged in through the card title, and the server's record of them.
    public abstract class CardUserHarness : Harness
    {
        protected CardUserHarness() { ResetUserData(); }

        public override void Dispose()
        {
            base.Dispose();
            ResetUserData();
        }

        // The player's data and chosen deck are kept in statics (they carry over between scenes, so between tests).
        private static void ResetUserData()
        {
            UserDataController.isProcessing = false;
            UserDataController.getUserData = null;
            UserDataController.userPlayData = null;
            DeckManager.deckNo = -1;
        }

        // Boots, opens the card title and taps start: ConstantList, Login, the notices, PushStart, Mypage. The engine's
        // log goes to log from after the boot.
        protected void TitleChain(TextWriter log = null)
        {
            Boot();
            EngineHost.Log = log;
            Run("scene Title2");
            Click("Canvas/StartButton");
            ReachMypage();
        }

        // Waits for Mypage with the player's data loaded.
        protected void ReachMypage()
        {
            StepUntil(() => Active == "Mypage" && !UserDataController.isProcessing, 1200);
        }

        // Fetches the player's data again as Home does.
        protected void FetchHome()
        {
            UserDataController.Instance.SendUserDataFunc();
            StepUntil(() => !UserDataController.isProcessing && UserDataController.userPlayData != null);
        }

        // The server's record of the logged-in player.
        protected JsonObject ServerUser()
        {
            return Server.State["card_users"].AsArray().Single(u => (string)u["user_id"] == UserDataController.getUserData.user_id).AsObject();
        }

        // The server refuses the next request for command with a reply that carries no data, then answers as before;
        // request is the step that sends it, and that reply is awaited.
        protected void RefuseOnce(string command, Action request)
        {
            Func<JsonObject, JsonNode> answer = Server.Card[command];
            bool refused = false;
            Server.Card[command] = req => { Server.Card[command] = answer; refused = true; throw new GameServer.ApiError(200, "refused"); };
            request();
            StepUntil(() => refused && !WebTest.jrc.isConnecting());
            EngineHost.Step(2);
        }

        protected static JsonNode Deck(JsonObject user, int deckId) => user["user_deck"].AsArray().Single(d => (int)d["deck_id"] == deckId);
    }
}
