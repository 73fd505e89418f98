// Test helpers: the joined game built through the host's own code, driven by frames and the host's typed clicks,
// and the game-server stand-in as a child process.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DreamMagicBattle.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zensator.DreamMagicBattle;
using Zensator.Network;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DreamMagicBattle.Tests
{
    static class Play
    {
        public const float Step = 1f / 30f;
        public static readonly List<string> Log = new List<string>();

        static Play()
        {
            Application.logMessageReceived += (message, stackTrace, type) =>
            {
                lock (Log)
                {
                    Log.Add(message);
                }
            };
        }

        public static bool Logged(string text)
        {
            lock (Log)
            {
                return Log.Exists(line => line.Contains(text));
            }
        }

        /// <summary>
        /// A fresh engine with the host's scenes and assets, talking to the server stand-in.
        /// </summary>
        public static void Boot()
        {
            GameHost.Setup();
            JWebBase.BaseUrl = Server.Shared.BaseUrl;
            NetworkManager.uuid = "tester";
            NetworkManager.isLogin = false;
            lock (Log)
            {
                Log.Clear();
            }
        }

        /// <summary>
        /// The game scene, up to the lobby.
        /// </summary>
        public static void Game()
        {
            Boot();
            SceneManager.LoadScene(GameHost.GameScene);
            Frames(0.1f);
        }

        /// <summary>
        /// Grade, stage and level chosen in the lobby; the level faded in with its help popup and tutorial open.
        /// </summary>
        public static FmStageGameLevel OpenLevel(int grade = 2, int stage = 1, int level = 1, Action inLobby = null)
        {
            Game();
            inLobby?.Invoke();
            Click($"FmWindow_Lobby.OnClickGeust_GradeSelect {grade}");
            Click($"FmWindow_Lobby.OnClickStage_Select {stage}");
            Click($"FmWindow_Lobby.OnClickLevel_Select {level}");
            Frames(2.2f);
            return FmStageGameLevel.Instance;
        }

        /// <summary>
        /// A level in play: help popup and tutorial closed.
        /// </summary>
        public static FmStageGameLevel PlayLevel(int grade = 2, int stage = 1, int level = 1, Action inLobby = null)
        {
            var gameLevel = OpenLevel(grade, stage, level, inLobby);
            Click("FmWindow_MainGame.OnClick_CloseHelpPopup");
            Click("FmWindow_MainGame.OnClick_TutorialPopup");
            return gameLevel;
        }

        /// <summary>
        /// Attacks until every enemy of the level is dead and its word picked up.
        /// </summary>
        public static void ClearLevel()
        {
            for (int i = 0; i < 20 && FmStageGameLevel.Instance.GetComponentInChildren<FmStageActor>() != null; i++)
            {
                Click("FmWindow_MainGame.OnClick_Attack");
                Frames(0.2f);
            }
            Frames(1f);
        }

        public static void Frames(float seconds)
        {
            for (float t = 0; t < seconds; t += Step)
            {
                EngineLoop.Frame(Step);
            }
        }

        /// <summary>
        /// Runs frames in real time until done, for work that waits on the network.
        /// </summary>
        public static void Until(Func<bool> done, float seconds = 10f)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
                EngineLoop.Frame(Step);
                Thread.Sleep(2);
            }
        }

        /// <summary>
        /// A typed click, as the host delivers it, and the frame that runs it.
        /// </summary>
        public static void Click(string line)
        {
            Assert.Null(GameHost.Dispatch(line));
            EngineLoop.Frame(Step);
        }

        public static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// The game-server stand-in, started once for the test run on a free loopback port.
    /// </summary>
    sealed class Server
    {
        public static readonly Server Shared = new Server();
        public readonly string BaseUrl;
        readonly List<string> _lines = new List<string>();

        Server()
        {
            int port = Play.FreePort();
            BaseUrl = $"http://127.0.0.1:{port}/api";
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "GameServer.dll")}\" {port}")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            process.OutputDataReceived += (sender, e) =>
            {
                lock (_lines)
                {
                    _lines.Add(e.Data ?? "");
                }
            };
            process.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => process.Kill();
            Play.Until(() => Saw("listening"));
        }

        public bool Saw(string text)
        {
            lock (_lines)
            {
                return _lines.Exists(line => line.Contains(text));
            }
        }
    }
}
