// Story API of the servers' stand-in (POST /api/<url>, form body, X-USER-TOKEN): every url MyWebRequest posts or
// parses, answered from State. Seed keys: characters, stories (stages → scenarios), stills, storeItems, info,
// presentItems (what a present code gives), welcomePresents, loginBonus/loginLoop (present codes per day),
// appVersions, newStoryUser, fragmentsPerCoin, storyGaugeMax, storyPointPerCoin, transferWaitHours. Accounts: "storyUsers", token →
// {userID, deviceID, platform, lang, firstName, lastName, coin, coinFragments, storyGauge, transferCode,
// transferPassword, transferredAt, birthday, loginBonusDay, loginBonusDate, purchases {storeItemID: count}, presents [],
// stories {storyID: {currentStoryPoint, currentScenarioID, nextScenarios [ids], read {scenarioID: [routes]}}}}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        public JsonObject StoryUsers => State["storyUsers"].AsObject();

        // The account of a token; none → 401 "auth error".
        public JsonObject StoryUser(string token)
        {
            if (string.IsNullOrEmpty(token) || !StoryUsers.ContainsKey(token)) throw new ApiError(401, "auth error");
            return StoryUsers[token].AsObject();
        }

        static string Need(Dictionary<string, string> form, string key)
        {
            if (!form.TryGetValue(key, out var value) || value == "") throw new ApiError(400, key + " is required");
            return value;
        }

        static int NeedInt(Dictionary<string, string> form, string key)
        {
            if (!int.TryParse(Need(form, key), out int n)) throw new ApiError(400, key + " is not a number");
            return n;
        }

        IEnumerable<JsonObject> Seed(string key) => State[key].AsArray().Select(n => n.AsObject());

        // A scenario with its story and the 1-based number of its stage; unknown → 400.
        (JsonObject story, int stage, JsonObject scenario) FindScenario(string scenarioID)
        {
            foreach (var story in Seed("stories"))
            {
                var stages = story["stages"].AsArray();
                for (int i = 0; i < stages.Count; i++)
                    foreach (var scenario in stages[i]["scenarios"].AsArray())
                        if ((string)scenario["scenarioID"] == scenarioID) return (story, i + 1, scenario.AsObject());
            }
            throw new ApiError(400, "unknown scenarioID");
        }

        static JsonObject Progress(JsonObject user, JsonObject story) => user["stories"][(string)story["storyID"]].AsObject();

        static bool Read(JsonObject progress, string scenarioID, int route = 0)
        {
            var routes = progress["read"][scenarioID];
            return routes != null && routes.AsArray().Any(r => route == 0 || (int)r == route);
        }

        // nextScenarios as the client reads them: stage 100/200 for a happy/normal branch, else the stage number.
        JsonArray NextScenarios(JsonObject progress)
        {
            var list = new JsonArray();
            foreach (var id in progress["nextScenarios"].AsArray())
            {
                var (_, stage, scenario) = FindScenario((string)id);
                list.Add(new JsonObject
                {
                    ["scenarioID"] = (string)id,
                    ["stage"] = scenario["branch"]?.DeepClone() ?? stage,
                    ["route1RequiredStoryPoint"] = scenario["route1RequiredStoryPoint"]?.DeepClone(),
                });
            }
            return list;
        }

        // Playable: a next scenario or one already read; next tells which.
        (JsonObject story, JsonObject progress, JsonObject scenario, bool next) Playable(JsonObject user, string scenarioID)
        {
            var (story, _, scenario) = FindScenario(scenarioID);
            var progress = Progress(user, story);
            bool next = progress["nextScenarios"].AsArray().Any(n => (string)n == scenarioID);
            if (!next && !Read(progress, scenarioID)) throw new ApiError(400, "scenario is locked");
            return (story, progress, scenario, next);
        }

        JsonObject Item(string code)
        {
            return State["presentItems"][code]?.AsObject() ?? throw new ApiError(400, "unknown presentID");
        }

        // A new present in the user's box from a present code.
        JsonObject AddPresent(JsonObject user, string code)
        {
            var item = Item(code);
            var presents = user["presents"].AsArray();
            var present = new JsonObject
            {
                ["presentID"] = presents.Select(p => (int)p["presentID"]).DefaultIfEmpty(0).Max() + 1,
                ["status"] = 1,
                ["presentDate"] = DateTime.UtcNow.ToString(DateFormat),
                ["receivedDate"] = "",
                ["presentDescription"] = (string)item["presentDescription"],
                ["items"] = item["items"].DeepClone(),
            };
            presents.Add(present);
            return present;
        }

        string LoginBonusCode(int day)
        {
            var fixedDays = State["loginBonus"].AsArray();
            var loop = State["loginLoop"].AsArray();
            return (string)(day <= fixedDays.Count ? fixedDays[day - 1] : loop[(day - fixedDays.Count - 1) % loop.Count]);
        }

        JsonArray LoginBonusDays(string key)
        {
            var days = new JsonArray();
            foreach (var code in State[key].AsArray())
            {
                var item = Item((string)code);
                var first = item["items"][0];
                days.Add(new JsonObject
                {
                    ["presentImagePath"] = (string)first["itemImagePath"],
                    ["presentDescription"] = (string)item["presentDescription"],
                    ["itemCount"] = first["amount"]?.DeepClone(),
                });
            }
            return days;
        }

        static JsonObject Coins(JsonObject user, int usePoint)
        {
            if (usePoint <= 0) throw new ApiError(400, "usePoint must be positive");
            if ((int)user["coin"] < usePoint) throw new ApiError(400, "not enough coin");
            user["coin"] = (int)user["coin"] - usePoint;
            return user;
        }

        static bool Open(JsonObject info, DateTime now)
        {
            return DateTime.Parse((string)info["infoOpenDate"]) <= now && now <= DateTime.Parse((string)info["infoCloseDate"]);
        }

        void StoryUrl(string url, Func<Dictionary<string, string>, JsonObject, JsonNode> reply)
        {
            Story[url] = (form, token) => reply(form, StoryUser(token));
        }

        private void RegisterStoryApi()
        {
            if (State["storyUsers"] == null) State["storyUsers"] = new JsonObject();
            var random = new Random();

            Story["user/register"] = (form, token) =>
            {
                string deviceID = Need(form, "deviceID"), platform = Need(form, "platform");
                if (platform != "android" && platform != "ios") throw new ApiError(400, "unknown platform");
                int userID = StoryUsers.Select(u => (int)u.Value["userID"]).DefaultIfEmpty(0).Max() + 1;
                string code;
                do code = random.NextInt64(1000000000L, 10000000000L).ToString();
                while (StoryUsers.Any(u => (string)u.Value["transferCode"] == code));
                var stories = new JsonObject();
                foreach (var story in Seed("stories"))
                    stories[(string)story["storyID"]] = new JsonObject
                    {
                        ["currentStoryPoint"] = 0, ["currentScenarioID"] = "",
                        ["nextScenarios"] = new JsonArray((string)story["firstScenarioID"]), ["read"] = new JsonObject(),
                    };
                var user = new JsonObject
                {
                    ["userID"] = userID, ["deviceID"] = deviceID, ["platform"] = platform, ["lang"] = form.GetValueOrDefault("lang", ""),
                    ["firstName"] = "", ["lastName"] = "",
                    ["coin"] = State["newStoryUser"]["coin"].DeepClone(), ["coinFragments"] = State["newStoryUser"]["coinFragments"].DeepClone(),
                    ["storyGauge"] = State["storyGaugeMax"].DeepClone(),
                    ["transferCode"] = code, ["transferPassword"] = null, ["transferredAt"] = null,
                    ["loginBonusDay"] = 0, ["loginBonusDate"] = null,
                    ["purchases"] = new JsonObject(), ["presents"] = new JsonArray(), ["stories"] = stories,
                };
                foreach (var present in State["welcomePresents"].AsArray()) AddPresent(user, (string)present);
                string newToken = Guid.NewGuid().ToString("N");
                StoryUsers[newToken] = user;
                return new JsonObject { ["userToken"] = newToken, ["userID"] = userID, ["transferCode"] = code };
            };

            StoryUrl("user/status", (form, user) =>
            {
                var status = new JsonArray();
                foreach (var story in Seed("stories"))
                {
                    var progress = Progress(user, story);
                    status.Add(new JsonObject
                    {
                        ["storyID"] = (string)story["storyID"],
                        ["currentStoryPoint"] = (int)progress["currentStoryPoint"],
                        ["currentScenarioID"] = (string)progress["currentScenarioID"],
                        ["nextScenarios"] = NextScenarios(progress),
                    });
                }
                return new JsonObject
                {
                    ["firstName"] = (string)user["firstName"], ["lastName"] = (string)user["lastName"],
                    ["coin"] = (int)user["coin"], ["coinFragments"] = (int)user["coinFragments"], ["userID"] = (int)user["userID"],
                    ["scenarioStatus"] = status,
                };
            });

            StoryUrl("user/name/save", (form, user) =>
            {
                user["firstName"] = Need(form, "firstName");
                user["lastName"] = Need(form, "lastName");
                return new JsonObject { ["firstName"] = (string)user["firstName"], ["lastName"] = (string)user["lastName"] };
            });

            StoryUrl("character/get", (form, user) => new JsonObject { ["characters"] = State["characters"].DeepClone() });

            // Stories with their stages; a stage is cleared when every scenario of it has been read.
            StoryUrl("user/story/get", (form, user) =>
            {
                var stories = new JsonArray();
                foreach (var story in Seed("stories"))
                {
                    var progress = Progress(user, story);
                    var stages = new JsonArray();
                    foreach (var stage in story["stages"].AsArray())
                        stages.Add(new JsonObject
                        {
                            ["stageID"] = (string)stage["stageID"], ["stageTitle"] = (string)stage["stageTitle"],
                            ["cleared"] = stage["scenarios"].AsArray().All(s => Read(progress, (string)s["scenarioID"])),
                        });
                    stories.Add(new JsonObject
                    {
                        ["storyID"] = (string)story["storyID"], ["characterID"] = (string)story["characterID"],
                        ["firstScenarioID"] = (string)story["firstScenarioID"], ["stages"] = stages,
                    });
                }
                return new JsonObject { ["stories"] = stories };
            });

            StoryUrl("user/stage/get", (form, user) =>
            {
                string stageID = Need(form, "stageID");
                foreach (var story in Seed("stories"))
                    foreach (var stage in story["stages"].AsArray())
                        if ((string)stage["stageID"] == stageID)
                        {
                            var progress = Progress(user, story);
                            var scenarios = new JsonArray();
                            foreach (var s in stage["scenarios"].AsArray())
                            {
                                string id = (string)s["scenarioID"];
                                scenarios.Add(new JsonObject
                                {
                                    ["scenarioID"] = id, ["title"] = (string)s["title"],
                                    ["readRoute1"] = Read(progress, id, 1), ["readRoute2"] = Read(progress, id, 2),
                                });
                            }
                            return new JsonObject { ["scenarios"] = scenarios };
                        }
                throw new ApiError(400, "unknown stageID");
            });

            StoryUrl("user/storystatus/get", (form, user) =>
            {
                var data = new JsonArray();
                foreach (var story in Seed("stories"))
                {
                    var progress = Progress(user, story);
                    var stages = new JsonArray();
                    foreach (var stage in story["stages"].AsArray())
                        stages.Add(new JsonObject
                        {
                            ["stageID"] = (string)stage["stageID"],
                            ["scenarios"] = new JsonArray(stage["scenarios"].AsArray().Select(s => (JsonNode)new JsonObject
                            {
                                ["scenarioID"] = (string)s["scenarioID"], ["read"] = Read(progress, (string)s["scenarioID"]),
                            }).ToArray()),
                        });
                    data.Add(new JsonObject { ["storyID"] = (string)story["storyID"], ["stages"] = stages });
                }
                return new JsonObject { ["scenarioData"] = data };
            });

            // Starting a next scenario makes it the current one.
            StoryUrl("user/scenario/start", (form, user) =>
            {
                string scenarioID = Need(form, "scenarioID");
                var (_, progress, scenario, next) = Playable(user, scenarioID);
                if (next) progress["currentScenarioID"] = scenarioID;
                return new JsonObject
                {
                    ["title"] = (string)scenario["title"], ["requiredTicket"] = scenario["requiredTicket"]?.DeepClone(),
                    ["route1RequiredStoryPoint"] = scenario["route1RequiredStoryPoint"]?.DeepClone(),
                    ["route2RequiredStoryPoint"] = scenario["route2RequiredStoryPoint"]?.DeepClone(),
                    ["route2ScenarioData"] = (string)scenario["route2ScenarioData"] ?? "",
                    ["readRoute1"] = Read(progress, scenarioID, 1), ["readRoute2"] = Read(progress, scenarioID, 2),
                };
            });

            // A route needs its required points. Finishing a next scenario adds its storyPoint (and the chosen
            // choice's points) and moves on to its "next"; finishing a read one again only marks the route read,
            // but the first scenario of a finished story (no next scenarios) restarts it from 0 points.
            StoryUrl("user/scenario/finish", (form, user) =>
            {
                string scenarioID = Need(form, "scenarioID");
                int route = NeedInt(form, "route");
                if (route != 1 && route != 2) throw new ApiError(400, "unknown route");
                var (story, progress, scenario, next) = Playable(user, scenarioID);
                if (progress["nextScenarios"].AsArray().Count == 0 && (string)story["firstScenarioID"] == scenarioID)
                {
                    progress["currentStoryPoint"] = 0;
                    next = true;
                }
                int points = (int)progress["currentStoryPoint"];
                var required = scenario["route" + route + "RequiredStoryPoint"];
                if (route == 2 && string.IsNullOrEmpty((string)scenario["route2ScenarioData"])) throw new ApiError(400, "scenario has no route 2");
                if (required != null && (int)required > points) throw new ApiError(400, "not enough story point");
                if (next)
                {
                    points += (int)scenario["storyPoint"];
                    if (form.TryGetValue("choice", out var choice) && scenario["choices"]?[choice] != null) points += (int)scenario["choices"][choice];
                    progress["currentStoryPoint"] = points;
                    progress["nextScenarios"] = scenario["next"].DeepClone();
                }
                var read = progress["read"].AsObject();
                if (read[scenarioID] == null) read[scenarioID] = new JsonArray();
                if (!Read(progress, scenarioID, route)) read[scenarioID].AsArray().Add(route);
                return new JsonObject
                {
                    ["currentStoryPoint"] = points, ["nextScenarios"] = NextScenarios(progress),
                    ["firstScenarioID"] = (string)story["firstScenarioID"],
                };
            });

            // Gems for story tickets, one each, up to the gauge's maximum.
            StoryUrl("user/storypoint/addStoryGauge", (form, user) =>
            {
                int usePoint = NeedInt(form, "usePoint"), gauge = NeedInt(form, "storyGauge");
                if (gauge + usePoint > (int)State["storyGaugeMax"]) throw new ApiError(400, "story gauge is full");
                Coins(user, usePoint)["storyGauge"] = gauge + usePoint;
                return new JsonObject { ["point"] = (int)user["coin"], ["addGauge"] = usePoint };
            });

            // Gems for affection: storyPointPerCoin points each.
            StoryUrl("user/storypoint/addStoryPoint", (form, user) =>
            {
                int usePoint = NeedInt(form, "usePoint");
                string storyID = Need(form, "storyID");
                var progress = user["stories"][storyID]?.AsObject() ?? throw new ApiError(400, "unknown storyID");
                Coins(user, usePoint);
                int add = usePoint * (int)State["storyPointPerCoin"];
                progress["currentStoryPoint"] = (int)progress["currentStoryPoint"] + add;
                return new JsonObject { ["point"] = (int)user["coin"], ["currentStoryPoint"] = (int)progress["currentStoryPoint"], ["addStoryPoint"] = add };
            });

            StoryUrl("user/present/get", (form, user) => new JsonObject { ["presents"] = user["presents"].DeepClone() });

            StoryUrl("user/present/add", (form, user) => AddPresent(user, Need(form, "presentID")).DeepClone());

            // Receiving a present gives its items: coins, or coin fragments that make a coin every fragmentsPerCoin.
            StoryUrl("user/present/use", (form, user) =>
            {
                string id = Need(form, "presentID");
                var present = user["presents"].AsArray().FirstOrDefault(p => p["presentID"].ToString() == id)?.AsObject()
                    ?? throw new ApiError(400, "unknown presentID");
                if ((int)present["status"] != 1) throw new ApiError(400, "present already received");
                foreach (var item in present["items"].AsArray())
                {
                    int amount = (int)item["amount"];
                    if ((string)item["itemType"] == "coin") user["coin"] = (int)user["coin"] + amount;
                    else if ((string)item["itemType"] == "coinFragment")
                    {
                        int fragments = (int)user["coinFragments"] + amount, per = (int)State["fragmentsPerCoin"];
                        user["coin"] = (int)user["coin"] + fragments / per;
                        user["coinFragments"] = fragments % per;
                    }
                }
                present["status"] = 0;
                present["receivedDate"] = DateTime.UtcNow.ToString(DateFormat);
                return present.DeepClone();
            });

            StoryUrl("user/loginbonus/get", (form, user) => new JsonObject
            {
                ["currentDay"] = (int)user["loginBonusDay"], ["loginBonus"] = LoginBonusDays("loginBonus"), ["loginLoop"] = LoginBonusDays("loginLoop"),
            });

            // One day a calendar day, in order: the day's present goes into the box.
            StoryUrl("user/loginbonus/add", (form, user) =>
            {
                int day = NeedInt(form, "day");
                string today = DateTime.Now.ToString("yyyy-MM-dd");
                if ((string)user["loginBonusDate"] == today) throw new ApiError(400, "login bonus already received today");
                if (day != (int)user["loginBonusDay"] + 1) throw new ApiError(400, "wrong login bonus day");
                var present = AddPresent(user, LoginBonusCode(day));
                user["loginBonusDay"] = day;
                user["loginBonusDate"] = today;
                return new JsonObject { ["currentDay"] = day, ["presentID"] = (int)present["presentID"] };
            });

            // A still is enabled once its condition scenario was read on its route.
            StoryUrl("user/still/get", (form, user) =>
            {
                var stills = new JsonArray();
                foreach (var still in Seed("stills"))
                {
                    var copy = still.DeepClone().AsObject();
                    var story = Seed("stories").First(s => (string)s["storyID"] == (string)still["storyID"]);
                    copy["enable"] = Read(Progress(user, story), (string)still["conditionScenarioID"], (int)still["conditionRoute"]) ? 1 : 0;
                    stills.Add(copy);
                }
                return new JsonObject { ["stills"] = stills };
            });

            StoryUrl("info/get", (form, user) => new JsonObject
            {
                ["info"] = new JsonArray(Seed("info").Where(i => Open(i, DateTime.Now)).Select(i => i.DeepClone()).ToArray()),
            });

            StoryUrl("banner/get", (form, user) => new JsonObject
            {
                ["banners"] = new JsonArray(Seed("info").Where(i => Open(i, DateTime.Now) && (string)i["banner_image_url"] != "")
                    .Select(i => (JsonNode)new JsonObject { ["id"] = (int)i["id"], ["banner_image_url"] = (string)i["banner_image_url"] }).ToArray()),
            });

            // Store items with the user's purchase counts.
            StoryUrl("storeitem/get", (form, user) =>
            {
                var items = new JsonArray();
                foreach (var item in Seed("storeItems"))
                {
                    var copy = item.DeepClone().AsObject();
                    copy["purchaseCount"] = (int?)user["purchases"][(string)item["storeItemID"]] ?? 0;
                    items.Add(copy);
                }
                return new JsonObject { ["storeItems"] = items };
            });

            // Counts a purchase; a limited item refuses more than its limit.
            StoryUrl("storeitem/log/add", (form, user) =>
            {
                string id = Need(form, "storeItemID");
                var item = Seed("storeItems").FirstOrDefault(i => (string)i["storeItemID"] == id) ?? throw new ApiError(400, "unknown storeItemID");
                int count = ((int?)user["purchases"][id] ?? 0) + 1;
                if (item["purchaseLimit"] != null && count > (int)item["purchaseLimit"]) throw new ApiError(400, "purchase limit reached");
                user["purchases"][id] = count;
                return new JsonObject { ["storeItemID"] = id, ["purchaseCount"] = count };
            });

            StoryUrl("transfer/password/save", (form, user) =>
            {
                user["transferPassword"] = Need(form, "password");
                return new JsonObject();
            });

            // Code + password give the account a new token (the old one is refused from then on) and use up the
            // password. An account handed over less than transferWaitHours ago is refused with the hours left.
            StoryUrl("transfer/do", (form, user) =>
            {
                string code = Need(form, "transferCode"), password = Need(form, "password");
                var account = StoryUsers.FirstOrDefault(u => (string)u.Value["transferCode"] == code);
                if (account.Value == null || (string)account.Value["transferPassword"] != password) throw new ApiError(400, "wrong transfer code or password");
                var target = account.Value.AsObject();
                if (target["transferredAt"] != null)
                {
                    double left = (int)State["transferWaitHours"] - (DateTime.Now - DateTime.Parse((string)target["transferredAt"])).TotalHours;
                    if (left > 0) throw new ApiError(400, "transferred recently", (int)Math.Ceiling(left));
                }
                StoryUsers.Remove(account.Key);
                target["transferPassword"] = null;
                target["transferredAt"] = DateTime.Now.ToString(DateFormat);
                string newToken = Guid.NewGuid().ToString("N");
                StoryUsers[newToken] = target;
                return new JsonObject { ["userToken"] = newToken, ["userID"] = (int)target["userID"], ["transferCode"] = code };
            });

            StoryUrl("app/version/get", (form, user) => new JsonObject { ["versions"] = State["appVersions"].DeepClone() });

            StoryUrl("time/get", (form, user) => new JsonObject { ["time"] = DateTime.Now.ToString(DateFormat) });

            StoryUrl("asset/get", (form, user) => new JsonObject());

            StoryUrl("user/birthday/save", (form, user) =>
            {
                user["birthday"] = Need(form, "birthday");
                return new JsonObject();
            });
        }
    }
}
