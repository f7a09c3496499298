using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test starts the game afresh through the host's scene set-up, with a save folder of its
    /// own, and plays it with the host's commands. An exception the game logs fails the test.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        protected readonly List<string> Log = new List<string>();
        protected readonly StringWriter Output = new StringWriter();
        private readonly List<string> _exceptions = new List<string>();

        protected GameTest()
        {
            Application.logMessageReceived += OnLog;
            Commands.Out = Output;
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            Log.Add(message);
            if (type == LogType.Exception) _exceptions.Add(message + "\n" + stackTrace);
        }

        /// <summary>Starts the player on the splash scene (the save folder is kept between starts).</summary>
        protected void Start()
        {
            GameSetup.Start(SaveFolder);
            // The first frame, as the host program runs it: the splash listens for the answer from then on.
            Engine.Frame();
        }

        /// <summary>Starts the player and accepts the privacy policy, as on a first start.</summary>
        protected void StartGame()
        {
            Start();
            Run("accept", "wait 1");
        }

        protected void Run(params string[] commands)
        {
            foreach (var command in commands) Commands.Run(command);
        }

        protected void Wait(float seconds) => Engine.RunFor(seconds);

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Engine.NewSession();
            try { Directory.Delete(SaveFolder, true); }
            catch (IOException) { }
            Assert.True(_exceptions.Count == 0, string.Join("\n", _exceptions));
        }
    }
}
