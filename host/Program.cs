// The start: does Unity's part for the game. Builds the scenes, runs frames in real time until the game
// quits or input ends, and turns each typed line `Type.Method [argument]` into that button call.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zensator.Network;

namespace DreamMagicBattle.Host
{
    public static class Program
    {
        public const string ServerOption = "--server";
        public const string ServerVariable = "DMB_SERVER";

        public static int Main(string[] args)
        {
            int at = Array.IndexOf(args, ServerOption);
            string server = at >= 0 && at + 1 < args.Length ? args[at + 1] : Environment.GetEnvironmentVariable(ServerVariable);
            if (!string.IsNullOrEmpty(server))
            {
                JWebBase.BaseUrl = server;
            }

            Application.logMessageReceived += (message, stackTrace, type) =>
                Console.WriteLine(type == LogType.Log ? message : $"[{type}] {message}");

            GameHost.Setup();
            SceneManager.LoadScene(GameHost.SplashScene);

            var lines = new ConcurrentQueue<string>();
            bool ended = false;
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Enqueue(line);
                }
                ended = true;
            }) { IsBackground = true }.Start();

            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!EngineLoop.QuitRequested && !(ended && lines.IsEmpty))
            {
                while (lines.TryDequeue(out var line))
                {
                    if (line.Trim().Length > 0)
                    {
                        string error = GameHost.Dispatch(line);
                        if (error != null)
                        {
                            Console.WriteLine(error);
                        }
                    }
                }
                double now = clock.Elapsed.TotalSeconds;
                EngineLoop.Frame((float)Math.Min(now - last, 0.1));
                last = now;
                Thread.Sleep(15);
            }
            return 0;
        }
    }
}
