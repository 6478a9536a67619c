// Stand-in for the card game's API (POST /cake/<Command>, JSON body, payload as the JSON string "data") and for the
// experimental encrypted login (POST /Login, AES as TopController.Login2 speaks it). Users, their cards, decks, live
// scores and training runs live in State["card_users"]; the master, notices, lives and trainings come from seed.json.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        private Random gachaRandom;

        private void RegisterCardApi()
        {
            gachaRandom = new Random((int)State["card_gacha_seed"]);
            Card["ConstantList"] = req => new JsonObject { ["mst_event"] = State["card_events"].DeepClone(), ["mst_card"] = State["card_master"].DeepClone() };
            Card["Login"] = req => LoginReply(Str(req, "device_id"));
            Card["Home"] = req => HomeReply(CardUser(req));
            Card["Notice_List"] = req =>
            {
                CardUser(req);
                var notices = State["card_notices"].AsArray().Where(n => (string)n["type"] == Str(req, "type")).OrderByDescending(n => (string)n["created"]);
                return new JsonObject { ["notice"] = new JsonArray(notices.Select(n => n.DeepClone()).ToArray()) };
            };
            Card["Notice_Get"] = req =>
            {
                CardUser(req);
                var notice = State["card_notices"].AsArray().FirstOrDefault(n => (int)n["notice_id"] == Int(req, "notice_id")) ?? throw new ApiError(404, "no notice");
                return new JsonObject { ["notice"] = notice.DeepClone() };
            };
            // Toggles the card's lock.
            Card["Card_Lock"] = req =>
            {
                JsonObject card = UserCard(CardUser(req), Int(req, "card_id"));
                card["lock_flg"] = (int)card["lock_flg"] == 0 ? 1 : 0;
                return Cards(card);
            };
            // Stores deck deck_id (1-based) with its four cards (0 = empty slot).
            Card["Deck_Set"] = req =>
            {
                JsonObject user = CardUser(req);
                var deck = new JsonObject { ["deck_id"] = Int(req, "deck_id") };
                for (int i = 1; i <= 4; i++)
                {
                    int id = Int(req, "card_id" + i);
                    if (id != 0) UserCard(user, id);
                    deck["card_id" + i] = id;
                }
                JsonArray decks = user["user_deck"].AsArray();
                decks.Remove(decks.FirstOrDefault(d => (int)d["deck_id"] == (int)deck["deck_id"]));
                decks.Add(deck);
                return Cards(DeckCards(user, (int)deck["deck_id"]));
            };
            // Each sold card brings 100 money per rarity; locked cards are kept.
            Card["Card_Dispose"] = req =>
            {
                JsonObject user = CardUser(req);
                foreach (JsonObject card in Materials(user, req).Where(c => (int)c["lock_flg"] == 0))
                {
                    user["user_data"]["money"] = (int)user["user_data"]["money"] + 100 * (int)card["rarity"];
                    user["user_card"].AsArray().Remove(card);
                }
                return Cards();
            };
            // Each material gives the base 50 exp per rarity; a level per 100 exp.
            Card["Card_Mix"] = req =>
            {
                JsonObject user = CardUser(req);
                JsonObject card = UserCard(user, Int(req, "base_card_id"));
                foreach (JsonObject material in Materials(user, req))
                {
                    card["exp"] = (int)card["exp"] + 50 * (int)material["rarity"];
                    user["user_card"].AsArray().Remove(material);
                }
                card["lv"] = 1 + (int)card["exp"] / 100;
                return Cards(card);
            };
            // One material of the same card raises the base's limit break by one.
            Card["Card_LimitBreak"] = req =>
            {
                JsonObject user = CardUser(req);
                JsonObject card = UserCard(user, Int(req, "base_card_id")), material = UserCard(user, Int(req, "card_id"));
                if (material == card || (int)material["card_id"] != (int)card["card_id"]) throw new ApiError(400, "material is not the same card");
                user["user_card"].AsArray().Remove(material);
                card["limitbreak"] = (int)card["limitbreak"] + 1;
                return Cards(card);
            };
            // count cards drawn from the master with the seeded random, added to the user.
            Card["Gacha_Draw"] = req =>
            {
                JsonObject user = CardUser(req);
                JsonArray master = State["card_master"].AsArray(), result = new JsonArray();
                for (int i = 0; i < Int(req, "count"); i++)
                {
                    int cardId = (int)master[gachaRandom.Next(master.Count)]["card_id"];
                    AddCard(user, cardId);
                    result.Add(new JsonObject { ["object_id"] = cardId, ["num"] = 1, ["type"] = "card" });
                }
                return new JsonObject { ["result"] = result };
            };
            Card["Live_Home"] = req =>
            {
                JsonObject user = CardUser(req);
                var decks = user["user_deck"].AsArray().OrderBy(d => (int)d["deck_id"]).Select(d => d.DeepClone());
                return new JsonObject { ["live"] = Lives(user), ["user_deck"] = new JsonArray(decks.ToArray()) };
            };
            // Clears the user's score on the live (the event lives' reset when a day has passed).
            Card["Live_Reset"] = req =>
            {
                JsonObject user = CardUser(req);
                Live(Int(req, "live_id"));
                user["live_data"].AsObject().Remove(Int(req, "live_id").ToString());
                return new JsonObject();
            };
            // The deck cards' vo+gt+ba+dr times boost is added to the live's total; cleared when the total reaches
            // the goal, which brings the live's music pt, money and drop card.
            Card["Live"] = req =>
            {
                JsonObject user = CardUser(req);
                // LiveManager.NextCall leaves deck_id, live_id and boost 0: the user's last live again, its next performance.
                foreach (string key in new[] { "deck_id", "live_id", "boost" })
                    if (Int(req, key) == 0 && user["last_live"] != null) req[key] = (int)user["last_live"][key];
                JsonObject live = Live(Int(req, "live_id"));
                JsonObject[] cards = DeckCards(user, Int(req, "deck_id"));
                user["last_live"] = new JsonObject { ["deck_id"] = Int(req, "deck_id"), ["live_id"] = (int)live["live_id"], ["boost"] = Int(req, "boost") };
                int score = cards.Sum(c => (int)c["vo"] + (int)c["gt"] + (int)c["ba"] + (int)c["dr"]) * Int(req, "boost");
                JsonObject mine = LiveData(user, (int)live["live_id"]);
                mine["score_total"] = (int)mine["score_total"] + score;
                mine["date"] = DateTime.Now.ToString("yyyy-MM-dd");
                bool clear = (int)mine["score_total"] >= (int)live["score_goal"];
                var result = new JsonObject { ["lv"] = (int)mine["lv"], ["score"] = score, ["result"] = clear ? "clear" : "fail",
                    ["get_music_pt"] = clear ? (int)live["goal_music_pt"] : 0, ["get_money"] = clear ? (int)live["money"] : 0, ["drop"] = new JsonArray() };
                if (clear)
                {
                    mine["status"] = 1;
                    user["user_data"]["music_pt"] = (int)user["user_data"]["music_pt"] + (int)result["get_music_pt"];
                    user["user_data"]["money"] = (int)user["user_data"]["money"] + (int)result["get_money"];
                    AddCard(user, (int)live["drop_card_id"]);
                    result["drop"].AsArray().Add(new JsonObject { ["type"] = "card", ["card_id"] = (int)live["drop_card_id"], ["num"] = 1 });
                }
                return new JsonObject { ["live"] = LiveWithData(user, live), ["result"] = result, ["user_card"] = CardArray(cards), ["user_data"] = user["user_data"].DeepClone() };
            };
            Card["Training_Home"] = req =>
            {
                JsonObject user = CardUser(req);
                return new JsonObject { ["live"] = Lives(user), ["user_training"] = user["user_training"]?.DeepClone() ?? new JsonObject() };
            };
            // A run of the training's rounds: an empty key starts one, the run's key goes on with it. Each round
            // gives the user exp (a rank per rank×100 exp), the deck cards trust and the user tension; tension
            // reaching 100 starts over (-100) with a bonus and the first event live.
            Card["Training"] = req =>
            {
                JsonObject user = CardUser(req);
                JsonObject training = State["card_trainings"].AsArray().FirstOrDefault(t => (int)t["training_id"] == Int(req, "training_id"))?.AsObject() ?? throw new ApiError(404, "no training");
                JsonObject run = user["user_training"]?.AsObject();
                if (string.IsNullOrEmpty(Str(req, "training_key")))
                    run = new JsonObject { ["training_id"] = (int)training["training_id"], ["deck_id"] = Int(req, "deck_id"), ["training_key"] = Guid.NewGuid().ToString("N"), ["progress"] = 0 };
                else if (run == null || (string)run["training_key"] != Str(req, "training_key"))
                    throw new ApiError(400, "unknown training key");
                JsonObject[] cards = DeckCards(user, (int)run["deck_id"]);
                run["progress"] = (int)run["progress"] + 1;
                user["user_training"] = (int)run["progress"] >= (int)training["rounds"] ? null : run;
                JsonObject data = user["user_data"].AsObject();
                var param = new JsonObject { ["exp"] = (int)training["exp"], ["rank"] = 0, ["tension"] = (int)training["tension"], ["tension_bonus"] = 0 };
                data["exp"] = (int)data["exp"] + (int)training["exp"];
                while ((int)data["exp"] >= (int)data["rank"] * 100)
                {
                    data["rank"] = (int)data["rank"] + 1;
                    param["rank"] = (int)param["rank"] + 1;
                }
                data["tension"] = ((int?)data["tension"] ?? 0) + (int)training["tension"];
                int eventLive = 0;
                if ((int)data["tension"] >= 100)
                {
                    data["tension"] = (int)data["tension"] - 100;
                    param["tension"] = -100;
                    param["tension_bonus"] = 1;
                    eventLive = (int?)State["card_lives"]["event_live"].AsArray().FirstOrDefault()?["live_id"] ?? 0;
                }
                foreach (JsonObject card in cards) card["trust"] = (int)card["trust"] + (int)training["trust"];
                JsonArray cardsSent = CardArray(cards);
                foreach (JsonNode card in cardsSent) card["modified_params"] = new JsonObject { ["trust"] = (int)training["trust"] };
                JsonNode dataSent = data.DeepClone();
                dataSent["modified_param"] = param;
                return new JsonObject { ["user_training"] = new JsonArray(run.DeepClone()), ["user_data"] = dataSent, ["user_card"] = cardsSent,
                    ["result"] = new JsonObject { ["event_live"] = eventLive } };
            };
        }

        // POST /Login: the body is Base64 of AES-128-CBC (zero padding) of {os_type, device_id}; the reply
        // {user_id, verification_data} goes back as Base64 of AES-128-CBC with PKCS7 padding (key = IV = the client's).
        private string EncryptedLogin(string body)
        {
            using Aes aes = Aes.Create();
            aes.Key = aes.IV = Encoding.UTF8.GetBytes("0123456789ABCDEF");
            byte[] sent = Convert.FromBase64String(body);
            string json = Encoding.UTF8.GetString(aes.DecryptCbc(sent, aes.IV, PaddingMode.Zeros)).TrimEnd('\0');
            JsonObject reply = LoginReply(Str(JsonNode.Parse(json).AsObject(), "device_id"));
            return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(reply.ToJsonString()), aes.IV, PaddingMode.PKCS7));
        }

        // The device's user, made on its first login with the new user's cards.
        private JsonObject LoginReply(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId)) throw new ApiError(400, "no device_id");
            JsonArray users = State["card_users"].AsArray();
            JsonObject user = users.FirstOrDefault(u => (string)u["device_id"] == deviceId)?.AsObject();
            if (user == null)
            {
                JsonObject start = State["card_new_user"].AsObject();
                string userId = (100001 + users.Count).ToString();
                string now = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                user = new JsonObject { ["user_id"] = userId, ["verification_data"] = Guid.NewGuid().ToString("N"), ["device_id"] = deviceId,
                    ["tutorial"] = start["tutorial"].DeepClone(), ["user_data"] = start["user_data"].DeepClone(), ["user_card"] = new JsonArray(),
                    ["user_deck"] = new JsonArray(), ["user_item"] = start["user_item"].DeepClone(), ["user_stone"] = start["user_stone"].DeepClone(),
                    ["live_data"] = new JsonObject() };
                user["user_data"]["user_id"] = userId;
                user["user_data"]["id"] = int.Parse(userId);
                user["user_data"]["created"] = now;
                users.Add(user);
                foreach (JsonNode cardId in start["user_card"].AsArray()) AddCard(user, (int)cardId);
            }
            return new JsonObject { ["user_id"] = user["user_id"].DeepClone(), ["verification_data"] = user["verification_data"].DeepClone() };
        }

        private JsonObject HomeReply(JsonObject user)
        {
            var decks = user["user_deck"].AsArray().OrderBy(d => (int)d["deck_id"]).Select(d => d.DeepClone());
            return new JsonObject { ["tutorial"] = user["tutorial"].DeepClone(), ["user_card"] = user["user_card"].DeepClone(), ["user_data"] = user["user_data"].DeepClone(),
                ["user_deck"] = new JsonArray(decks.ToArray()), ["user_item"] = user["user_item"].DeepClone(), ["user_stone"] = user["user_stone"].DeepClone() };
        }

        // The user named by user_id whose verification_data matches.
        private JsonObject CardUser(JsonObject req)
        {
            return State["card_users"].AsArray().FirstOrDefault(u => (string)u["user_id"] == Str(req, "user_id") && (string)u["verification_data"] == Str(req, "verification_data"))?.AsObject()
                ?? throw new ApiError(403, "verification error");
        }

        private JsonObject UserCard(JsonObject user, int id)
        {
            return user["user_card"].AsArray().FirstOrDefault(c => (int)c["id"] == id)?.AsObject() ?? throw new ApiError(404, "no card " + id);
        }

        // The user's cards named by card_id1..card_id10 (0 = empty).
        private JsonObject[] Materials(JsonObject user, JsonObject req)
        {
            return Enumerable.Range(1, 10).Select(i => Int(req, "card_id" + i)).Where(id => id != 0).Distinct().Select(id => UserCard(user, id)).ToArray();
        }

        private JsonObject[] DeckCards(JsonObject user, int deckId)
        {
            JsonNode deck = user["user_deck"].AsArray().FirstOrDefault(d => (int)d["deck_id"] == deckId) ?? throw new ApiError(404, "no deck " + deckId);
            return Enumerable.Range(1, 4).Where(i => (int)deck["card_id" + i] != 0).Select(i => UserCard(user, (int)deck["card_id" + i])).ToArray();
        }

        // A new card of the master's card_id, level 1, with the next free id.
        private void AddCard(JsonObject user, int cardId)
        {
            JsonNode master = State["card_master"].AsArray().FirstOrDefault(m => (int)m["card_id"] == cardId) ?? throw new ApiError(404, "no master card " + cardId);
            int id = 1 + State["card_users"].AsArray().SelectMany(u => u["user_card"].AsArray()).Select(c => (int)c["id"]).DefaultIfEmpty(0).Max();
            var card = new JsonObject { ["id"] = id, ["user_id"] = user["user_id"].DeepClone(), ["lv"] = 1, ["exp"] = 0, ["trust"] = 0, ["limitbreak"] = 0, ["lock_flg"] = 0,
                ["stamina"] = 100, ["created"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff") };
            foreach (string key in new[] { "card_id", "chara_id", "chara_skill_id", "leader_skill_id", "growth_id", "exp_flg", "rarity", "vo", "gt", "ba", "dr" })
                card[key] = master[key].DeepClone();
            user["user_card"].AsArray().Add(card);
        }

        private static JsonObject Cards(params JsonObject[] cards)
        {
            return new JsonObject { ["card"] = CardArray(cards) };
        }

        private static JsonArray CardArray(JsonObject[] cards)
        {
            return new JsonArray(cards.Select(c => c.DeepClone()).ToArray());
        }

        private JsonObject Live(int liveId)
        {
            JsonObject lives = State["card_lives"].AsObject();
            return lives["normal_live"].AsArray().Concat(lives["event_live"].AsArray()).FirstOrDefault(l => (int)l["live_id"] == liveId)?.AsObject() ?? throw new ApiError(404, "no live " + liveId);
        }

        private static JsonObject LiveData(JsonObject user, int liveId)
        {
            JsonObject data = user["live_data"].AsObject();
            if (!data.ContainsKey(liveId.ToString())) data[liveId.ToString()] = new JsonObject { ["lv"] = 1, ["score_total"] = 0, ["status"] = 0, ["date"] = "" };
            return data[liveId.ToString()].AsObject();
        }

        // The live with the user's my_data.
        private static JsonObject LiveWithData(JsonObject user, JsonNode live)
        {
            var copy = (JsonObject)live.DeepClone();
            JsonObject mine = LiveData(user, (int)live["live_id"]);
            copy["my_data"] = new JsonObject { ["live_id"] = (int)live["live_id"], ["lv"] = (int)mine["lv"], ["score_total"] = (int)mine["score_total"],
                ["score_goal"] = (int)live["score_goal"], ["status"] = (int)mine["status"], ["get_music_pt"] = (int)live["goal_music_pt"], ["get_money"] = (int)live["money"] };
            return copy;
        }

        // The lives with the user's my_data; an event live scored on an earlier day has event_flg 1 (to be reset).
        private JsonObject Lives(JsonObject user)
        {
            JsonObject lives = State["card_lives"].AsObject();
            var events = lives["event_live"].AsArray().Select(l =>
            {
                JsonObject copy = LiveWithData(user, l);
                string date = (string)LiveData(user, (int)l["live_id"])["date"];
                copy["event_flg"] = date != "" && date != DateTime.Now.ToString("yyyy-MM-dd") ? 1 : 0;
                return (JsonNode)copy;
            });
            return new JsonObject { ["normal_live"] = new JsonArray(lives["normal_live"].AsArray().Select(l => (JsonNode)LiveWithData(user, l)).ToArray()),
                ["event_live"] = new JsonArray(events.ToArray()) };
        }

        private static string Str(JsonObject req, string key)
        {
            return req[key]?.ToString();
        }

        private static int Int(JsonObject req, string key)
        {
            return req[key] == null ? 0 : int.Parse(req[key].ToString());
        }
    }
}
