// Starts the game as the host does (same scene builders, a fresh save folder) and drives it with the host's input.
using System;
using System.Collections.Generic;
using System.IO;
using Host;
using SolroVio;
using SolroVio.Tutorial;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CatCafe.Tests {

    public sealed class Game : IDisposable {

        const float Frame = 1f / 30f;

        public readonly List<string> Log = new List<string>();
        public readonly string SaveFolder;

        /// <summary>A new game on a fresh save folder: StartScene, then wherever the save leads.</summary>
        public Game() {
            SaveFolder = Path.Combine(Path.GetTempPath(), "catcafe-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
            Engine.Log += OnLog;
            Start();
        }

        /// <summary>A new save played into the tutorial, marked done through the save system, and started again: the café.</summary>
        public static Game InCafe() {
            Game game = new Game();
            game.WaitFor(() => game.Scene == "TutorialScene");
            game.Save.TutorialData.SetTutorialState(TutorialState.Done);
            game.RestartInCafe();
            return game;
        }

        /// <summary>A system text of the game's own table.</summary>
        public static string SystemText(int id) {
            return Preset<SystemPreset>.Find(id).text;
        }

        void OnLog(string line) {
            Log.Add(line);
        }

        void Start() {
            Engine.Reset();
            Engine.SaveFolder = SaveFolder;
            Scenes.Register();
            Engine.LoadFirstScene("StartScene");
            Wait(0.5f);
        }

        /// <summary>Quits as the player would and starts the game again on the same save folder; whileStopped runs in between.</summary>
        public void Restart(Action whileStopped = null) {
            Engine.Quit();
            Engine.Reset();
            if (whileStopped != null) whileStopped();
            Start();
        }

        /// <summary>Restarts and runs until the café is back, then the settle seconds more.</summary>
        public void RestartInCafe(float settle = 1f, Action whileStopped = null) {
            Restart(whileStopped);
            WaitFor(() => Scene == "MainScene");
            Wait(settle);
        }

        public void Wait(float seconds) {
            Engine.Advance(seconds, Frame);
        }

        /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
        public void WaitFor(Func<bool> condition, float seconds = 30f) {
            for (float t = 0f; !condition(); t += Frame) {
                Assert.True(t < seconds, "timed out waiting");
                Engine.Step(Frame);
            }
        }

        /// <summary>Taps the object at the path, as the host's tap command does.</summary>
        public void Tap(string path) {
            GameObject target = Program.Find(path);
            Assert.True(target != null, "not found: " + path);
            Engine.Tap(target);
        }

        public string Scene { get { return SceneManager.GetActiveScene().name; } }

        public SaveSystem Save { get { return GameManager.GetInstance().SaveSystem; } }

        public bool Active(string path) {
            GameObject go = Engine.FindExisting(path);
            return go != null && go.activeInHierarchy;
        }

        public string Text(string path) {
            return Engine.FindExisting(path).GetComponent<Text>().text;
        }

        /// <summary>The count of log lines that start with the prefix.</summary>
        public int Logged(string prefix) {
            return Log.FindAll(line => line.StartsWith(prefix)).Count;
        }

        public void Dispose() {
            Engine.Quit();
            Engine.Reset();
            Engine.Log -= OnLog;
            try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
            Assert.DoesNotContain(Log, line => line.StartsWith("Exception"));
        }
    }
}
