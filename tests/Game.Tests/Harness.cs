// Test harness: a fresh persistentDataPath and engine, the GameServer stand-in in-process on a free port, and the
// Player's table and commands, as the tests' one way into the game.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    using Assert = Xunit.Assert;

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

        public virtual void Dispose()
        {
            Server.Stop();
            EngineHost.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
