using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts each test as the program starts: the Player's scene builders, a fresh data folder, the engine's frame loop.
    /// The engine and the game's statics are one world, so both are put back between tests.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        static readonly List<KeyValuePair<FieldInfo, object>> s_Statics = new List<KeyValuePair<FieldInfo, object>>();

        static GameTest()
        {
            Player.Scenes.Register();
            Assembly game = typeof(GameDataManager).Assembly;
            HashSet<Type> types = new HashSet<Type>(game.GetTypes().Where(t => !t.ContainsGenericParameters));
            foreach (Type t in game.GetTypes())
                for (Type b = t.BaseType; b != null; b = b.BaseType)
                    if (b.IsGenericType && b.Assembly == game && !b.ContainsGenericParameters) types.Add(b);
            foreach (Type t in types)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly)
                        s_Statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
        }

        protected readonly string DataDir;

        protected GameTest()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            // no test reaches an address that the code names: requests go to a loopback port where nothing listens
            Environment.SetEnvironmentVariable("GAME_HTTP_HOST", "127.0.0.1:9");
            Restart();
        }

        /// <summary>Quits the program and puts the world back; the data folder stays, as on a device.</summary>
        protected void Restart()
        {
            Engine.Quit();
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Engine.DataDir = DataDir;
            Engine.Reset();
            foreach (var kv in s_Statics)
                kv.Key.SetValue(null, kv.Value);
            GameDataManager.ClearInstance();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        /// <summary>Starts the program: the Login scene, as the Player does.</summary>
        protected void StartGame()
        {
            Engine.LoadScene("Login");
            Engine.Step();
        }

        /// <summary>A second start on a save that a first start wrote and SEED then changed through the game's own tables.</summary>
        protected void StartSaved(Action<SLDatabase> seed)
        {
            StartGame();
            WaitUntil(() => IsActive("Cartoon_0_0"), 30, "the first start");
            seed(MonoSingleton<SLDatabase>.Instance);
            Restart();
            StartGame();
        }

        /// <summary>A player past the tutorial and the first battle's guide (3) with a nickname: the second start opens Form_Main.</summary>
        protected void StartInMain()
        {
            StartSaved(db =>
            {
                db.tbUser.SetUserInfo("sNickName", "Tester");
                db.tbUser.SetUserInfo("iTutorialState", "2");
                db.tbUser.SetUserInfo("sCustomString", "Tuto_3/");
            });
            WaitUntil(() => IsActive("Form_Main"), 30, "the main form");
            Wait(3);
        }

        /// <summary>Quits and starts again on the same save, up to Form_Main.</summary>
        protected void RestartInMain()
        {
            Restart();
            StartGame();
            WaitUntil(() => IsActive("Form_Main"), 30, "the main form");
        }

        /// <summary>Runs frames until the condition holds; fails after maxSeconds of game time.</summary>
        protected void WaitUntil(Func<bool> condition, float maxSeconds, string what)
        {
            for (int frame = 0; frame < maxSeconds / Engine.FrameTime; frame++)
            {
                if (condition())
                    return;
                Engine.Step();
            }
            throw new Xunit.Sdk.XunitException("timed out waiting for " + what);
        }

        protected static void Wait(float seconds) { Engine.Run(seconds); }

        protected static GameObject Find(string path) { return Player.Program.Find(path); }

        protected static bool IsActive(string path)
        {
            return Engine.AllObjects().Any(go => go.activeInHierarchy && (Engine.PathOf(go) == path || Engine.PathOf(go).EndsWith("/" + path)));
        }

        protected static void Click(string path) { Player.Program.Run("click " + path); }

        protected static string Screen() { return Player.Program.Screen(); }

        /// <summary>A form of the lobby, once it is open.</summary>
        protected static T Form<T>() where T : Form_Base
        {
            return Engine.AllObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).FirstOrDefault();
        }
    }
}
