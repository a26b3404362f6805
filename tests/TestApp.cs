using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using LORVIVIO.Backgammon;
using LORVIVIO.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in, Main and the services are process-wide, as on a phone: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backgammon.Tests
{
    /// <summary>
    /// Plays Unity's part for a test: a fresh player with the given scene contents, a new folder
    /// for what the game saves, and the object carrying Main, started on the first frame.
    /// </summary>
    public static class TestApp
    {
        /// <summary>
        /// The ad server stand-in the game's ad library reaches in a test that names none.
        /// </summary>
        private static readonly DalmelorServer.AdServer AdServer = new DalmelorServer.AdServer();

        public static Main Start(params (string scene, Action build)[] scenes)
        {
            Host.Reset();
            var folder = Path.Combine(Path.GetTempPath(), "backgammon-tests", Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = Path.Combine(folder, "data");
            Application.temporaryCachePath = Path.Combine(folder, "cache");
            Application.OpenedURLs.Clear();
            Application.AdvertisingIdentifier = null;
            if (Environment.GetEnvironmentVariable("DALMELOR_SERVER_URL") == null)
            {
                Environment.SetEnvironmentVariable("DALMELOR_SERVER_URL", AdServer.Url);
            }
            Host.Scenes["MainMenu"] = () => Fill(Add<MainMenuUiController>());
            foreach (var (scene, build) in scenes)
            {
                Host.Scenes[scene] = build;
            }
            return Restart();
        }

        /// <summary>
        /// Starts the game again in the same folders and scenes, as after the app was closed.
        /// </summary>
        public static Main Restart()
        {
            var scenes = new System.Collections.Generic.Dictionary<string, Action>(Host.Scenes);
            var data = Application.persistentDataPath;
            var cache = Application.temporaryCachePath;
            Host.Reset();
            foreach (var pair in scenes)
            {
                Host.Scenes[pair.Key] = pair.Value;
            }
            Application.persistentDataPath = data;
            Application.temporaryCachePath = cache;
            var main = new GameObject("Main").AddComponent<Main>();
            Host.Frame();
            return main;
        }

        /// <summary>
        /// A child object with the component, under the parent (a root object when null).
        /// </summary>
        public static T Add<T>(Transform parent = null, string name = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go.AddComponent<T>();
        }

        /// <summary>
        /// A button of that type with a Text child for its label, as the game's buttons are made.
        /// </summary>
        public static T Button<T>(Transform parent = null, string name = null) where T : Button
        {
            var button = Add<T>(parent, name);
            Add<Text>(button.transform, "Label");
            return button;
        }

        /// <summary>
        /// Gives each unset object field of the game's component an object of its own below it, and
        /// a list of components four, as a scene holds them: a button carries an image, a label and
        /// the "star" and "lock" marks; a die its image.
        /// </summary>
        public static T Fill<T>(T component) where T : Component
        {
            if (component is Selectable || component is DiceController)
            {
                component.gameObject.AddComponent<AtlasImage>();
            }
            if (component is Selectable)
            {
                Add<Text>(component.transform, "Label");
                Add<AtlasImage>(component.transform, "Star").gameObject.tag = "star";
                Add<AtlasImage>(component.transform, "Lock").gameObject.tag = "lock";
            }
            var fields = component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Where(f => f.DeclaringType.Assembly == typeof(Main).Assembly && f.GetValue(component) == null);
            foreach (var field in fields)
            {
                var type = field.FieldType;
                var element = type.IsGenericType ? type.GetGenericArguments()[0] : null;
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    field.SetValue(component, Child(component, type, field.Name));
                }
                else if (element != null && typeof(Component).IsAssignableFrom(element))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    for (var i = 0; i < 4; i++)
                    {
                        list.Add(Child(component, element, field.Name + i));
                    }
                    field.SetValue(component, list);
                }
            }
            return component;
        }

        private static object Child(Component parent, Type type, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return type == typeof(GameObject) ? go : (object)Fill(go.AddComponent(type));
        }
    }

    /// <summary>
    /// A test class with an ad server stand-in of its own, which the game's Dalmelor library
    /// reaches while the test runs.
    /// </summary>
    public abstract class AdServerTests : IDisposable
    {
        protected const string ServerSetting = "DALMELOR_SERVER_URL";

        protected readonly DalmelorServer.AdServer Server = new DalmelorServer.AdServer();

        protected AdServerTests()
        {
            Environment.SetEnvironmentVariable(ServerSetting, Server.Url);
        }

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable(ServerSetting, null);
            Server.Dispose();
        }

        /// <summary>
        /// Runs frames while the library's worker threads talk to the server, until the condition
        /// holds.
        /// </summary>
        protected static bool Until(Func<bool> condition)
        {
            return Host.RunUntil(() => { System.Threading.Thread.Sleep(2); return condition(); }, 3000);
        }
    }
}
