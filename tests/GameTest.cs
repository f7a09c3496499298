using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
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
            ResetStatics();
            GameSetup.Start(SaveFolder);
        }

        /// <summary>The game's static fields as a fresh start of the app has them.</summary>
        private static readonly Dictionary<FieldInfo, object> FreshStatics = TakeStatics();

        private static Dictionary<FieldInfo, object> TakeStatics()
        {
            var statics = new Dictionary<FieldInfo, object>();
            foreach (var type in typeof(GUIManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral))
                {
                    statics[field] = field.GetValue(null);
                }
            }
            return statics;
        }

        /// <summary>One process runs every test, so each start puts the statics back and empties the static collections.</summary>
        private static void ResetStatics()
        {
            foreach (var (field, value) in FreshStatics)
            {
                if (!field.IsInitOnly) field.SetValue(null, value);
                var current = field.GetValue(null);
                if (current != null && !(current is Array) && current.GetType().Namespace?.StartsWith("System.Collections") == true)
                {
                    current.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(current, null);
                }
            }
        }

        /// <summary>Starts the player and accepts the privacy policy, as at every start.</summary>
        protected void StartGame(Action beforeAccept = null)
        {
            Start();
            beforeAccept?.Invoke();
            Run("accept", "wait 1");
        }

        /// <summary>
        /// A player past the first-run tutorial: a first start whose profile the game's own call
        /// marks done (and the given change makes), then a new start.
        /// </summary>
        protected void StartPastTutorial(Action changeProfile = null, Action beforeAccept = null)
        {
            StartGame();
            PlayerControl.PlayerProfile.CompleteTutorial(true);
            changeProfile?.Invoke();
            StartGame(beforeAccept);
        }

        protected static bool Badge(string button) =>
            UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.UI.Button), true).Cast<UnityEngine.UI.Button>().First(b => b.name == button)
                .GetComponentInChildren<UI.Notification.NotificationSign>(true).gameObject.activeSelf;

        protected static bool PopupShown(string popup) =>
            UnityEngine.Object.FindObjectsOfType<DoozyUI.UIElement>().Any(e => e.transform.parent.name == popup);

        protected static int Tracked(string name) => SpilGames.Unity.Spil.Instance.TrackedEvents.Count(e => e.Name == name);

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
