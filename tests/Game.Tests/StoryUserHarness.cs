using System.Text.Json.Nodes;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    // A registered story account in a booted game, and the steps a player's screens take with it.
    public abstract class StoryUserHarness : Harness
    {
        protected readonly string token;

        protected StoryUserHarness()
        {
            // The statics of screen changes and the story as a fresh run has them.
            ChangeSceneAsync.isProcessing = false;
            ChangeSceneAsync.returnSceneName.Clear();
            ChangeImageLanguageType.isProcessing = false;
            Stopover.nextScene = null;
            ADVManager.advReturn = false;
            NBPTMainSystem.userStatus = null;
            NBPTMainSystem.selectCharaNumber = 0;
            NBPTMainSystem.isEndPOPShow = false;
            NBPTMainSystem.isPrologue = false;
            NBPTMainSystem.scenarioStart = null;
            NBPTMainSystem.scenarioFinish = null;
            NBPTMainSystem.isShowAffectionPOP = false;
            Boot();
            token = Register();
            NBPTMainSystem.userToken = token;
        }

        protected JsonObject User => Server.StoryUser(token);

        // What an earlier session did: the scenario started and finished on the server.
        protected void Read(string scenarioID, int route = 1)
        {
            Call("user/scenario/start", token, "scenarioID", scenarioID);
            Call("user/scenario/finish", token, "scenarioID", scenarioID, "route", route.ToString());
        }

        // A screen change as a button of the current screen makes it.
        protected void Open(string scene)
        {
            Run("call ChangeSceneAsync.LoadSceneAsync " + scene);
            StepUntil(() => Active == scene && SceneManager.sceneCount == 1, 3000);
        }
    }
}
