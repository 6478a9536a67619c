// Test harness: a fresh persistentDataPath and engine, the GameServer stand-in in-process on a free port, and the
// Player's table and commands, as the tests' one way into the game; the steps and queries the test classes share.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    using Assert = Xunit.Assert;
    using StoryHandler = Func<Dictionary<string, string>, string, JsonNode>;

    public abstract class Harness : IDisposable
    {
        protected readonly GameServer.Server Server;
        protected readonly string DataPath;
        protected readonly string Url;

        protected Harness()
        {
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", DataPath);
            EngineHost.Log = null;
            EngineHost.Reset();
            Server = new GameServer.Server();
            Server.Start(GameServer.Server.FreePort());
            Url = "http://127.0.0.1:" + Server.Port + "/";
            JsonRequestController.baseURL = Url;
            EngineHost.SceneBuilder = Player.SceneTable.BuildScene;
            EngineHost.PrefabBuilder = Player.SceneTable.BuildPrefab;
        }

        // Boots the game as the Player does: server settings, the [RuntimeInitializeOnLoadMethod] methods, a frame.
        protected void Boot()
        {
            Player.Host.Boot(Url);
        }

        // Runs one typed command as the Player does and returns what it printed.
        protected string Run(string command)
        {
            var output = new StringWriter();
            Player.Host.Execute(command, output);
            return output.ToString();
        }

        // A click that something handles.
        protected void Click(string path)
        {
            Assert.StartsWith("clicked", Run("click " + path));
        }

        // Steps frames until the condition holds (network replies arrive on other threads): at least maxFrames frames
        // or 10 s, whichever is later, before it gives up.
        protected void StepUntil(Func<bool> condition, int maxFrames = 600)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; !condition() && (i < maxFrames || clock.ElapsedMilliseconds < 10000); i++)
            {
                EngineHost.Step();
                System.Threading.Thread.Sleep(1);
            }
            Assert.True(condition(), "condition not reached");
        }

        protected static string Active => SceneManager.GetActiveScene().name;

        protected static bool Shown(string path) => GameObject.Find(path) != null;

        // The text at path; there must be one.
        protected static string Text(string path) => GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;

        // The text at path, or null while nothing is shown there.
        protected static string ShownText(string path) => GameObject.Find(path)?.GetComponent<UnityEngine.UI.Text>().text;

        // A system text in the set language.
        protected static string Etc(SystemTextManager.SystemLanguage text) => SystemTextManager.GetSystemTextAutoLanguageSelect(text);

        // Whether that system sound is playing (AudioManager keeps one source for it).
        protected static bool SysSE(string name) => AudioManager.Instance.GetComponents<AudioSource>().Any(s => s.clip != null && s.clip.name == name && s.isPlaying);

        // The story server: an account registered as a first start does, requests made directly and those the game makes.

        // The story urls the game has requested since RecordStoryRequests (Call's are not among them).
        protected readonly ConcurrentQueue<string> StoryRequests = new ConcurrentQueue<string>();

        private Dictionary<string, StoryHandler> storyHandlers;

        protected void RecordStoryRequests()
        {
            storyHandlers = new Dictionary<string, StoryHandler>(Server.Story);
            foreach (var (url, answer) in storyHandlers)
                Server.Story[url] = (form, t) => { StoryRequests.Enqueue(url); return answer(form, t); };
        }

        // A story request made directly, as an earlier session or another device would.
        protected JsonNode Call(string url, string token, params string[] pairs)
        {
            var form = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) form[pairs[i]] = pairs[i + 1];
            return (storyHandlers ?? Server.Story)[url](form, token);
        }

        // Registers this device's story account and returns its token.
        protected string Register() => (string)Call("user/register", null, "deviceID", "0123456789abcdef", "platform", "android", "lang", "en")["userToken"];

        // What the last Post's coroutine gave back, once it has ended.
        protected bool? Posted { get; private set; }

        // Posts as a screen does (MyWebRequest.Post in a coroutine).
        protected void Post(string url, MyWebRequest.ErrorDialogType type, WWWForm form = null)
        {
            Posted = null;
            IEnumerator post = MyWebRequest.Post(url, type, form);
            FileManager.Instance.StartCoroutine(Then(post, () => Posted = (bool)post.Current));
        }

        // Waits for the last Post to end and returns its result.
        protected bool PostResult()
        {
            StepUntil(() => Posted.HasValue, 3000);
            return Posted.Value;
        }

        protected bool PostAndWait(string url, MyWebRequest.ErrorDialogType type = MyWebRequest.ErrorDialogType.NONE, WWWForm form = null)
        {
            Post(url, type, form);
            return PostResult();
        }

        private static IEnumerator Then(IEnumerator routine, Action after)
        {
            yield return routine;
            after();
        }

        // MyDialog's panels: YESNO (buttons YES, NO), OK (OK), NOTIFY.
        protected const string DialogPath = "OutFrameCanvas/MyDialog/";

        // The text of the dialog's panel, or null while that panel is not shown.
        protected static string DialogText(string panel) => ShownText(DialogPath + panel + "/Text");

        // Waits for the dialog's panel and returns its text.
        protected string WaitDialog(string panel, int maxFrames = 3000)
        {
            StepUntil(() => DialogText(panel) != null, maxFrames);
            return DialogText(panel);
        }

        // Waits for the dialog's panel and its fade-in, presses one of its buttons and waits for the fade-out; returns the
        // text it showed.
        protected string Answer(string panel, string button)
        {
            StepUntil(() => FileManager.myDialog.GetShowDialog() && Shown(DialogPath + panel + "/" + button), 3000);
            string text = DialogText(panel);
            Run("frames 20");
            Click(DialogPath + panel + "/" + button);
            StepUntil(() => !FileManager.myDialog.GetShowDialog());
            return text;
        }

        // Starts the game as a new run after the language choice, with the account of token: boot → DownloadAssets.
        protected void Launch(string token)
        {
            // What a new process starts with, of the statics a run of DownloadAssets leaves set.
            NBPTMainSystem.assetBundleList = null;
            MyAssetBundleManager.count = 0;
            SpriteAtlasManager.processingCount = 0;
            PlayerPrefs.SetInt("nbpt_first_startup", 1);
            PlayerPrefs.SetString("nbpt_user_token", token);
            PlayerPrefs.Save();
            EngineHost.Reset();
            Boot();
        }

        public virtual void Dispose()
        {
            Server.Stop();
            EngineHost.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
