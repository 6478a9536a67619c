// Stand-in for the Unity player (the host): reads the servers' base URL setting, boots the game, runs frames at about
// 60 a second and takes typed commands on standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Host.Paced = true;
            Host.Boot(Host.ServerUrlSetting());
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            var clock = Stopwatch.StartNew();
            long frame = 0;
            while (true)
            {
                if (lines.TryTake(out string line))
                {
                    if (!Host.Execute(line, Console.Out)) return;
                    Console.Out.Flush();
                    // A command paces its own frames: the idle loop counts afresh from here.
                    clock.Restart();
                    frame = 0;
                }
                else if (lines.IsCompleted) return;
                Host.Frame();
                frame++;
                long wait = frame * 1000 / 60 - clock.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep((int)wait);
            }
        }
    }
}
