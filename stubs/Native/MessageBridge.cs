// Stand-in for the phone's native side of the game's message endpoints (the Android plug-in the
// endpoints reach as the Java class below). Each native module of this folder answers the
// endpoints it names; answers reach the game on the next frame, as messages from the native side
// reach Unity's main thread. Written from the game's calls only.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Native
{
    [JavaClass("com.lorvivio.messages.MessageBridge")]
    public static class MessageBridge
    {
        private static readonly Dictionary<string, AndroidJavaProxy> listeners = new Dictionary<string, AndroidJavaProxy>();
        private static Dictionary<string, NativeModule> modules;

        /// <summary>
        /// The running instance of a native module, for a run or test to read or steer.
        /// </summary>
        public static T Module<T>() where T : NativeModule
        {
            return Modules().Values.OfType<T>().First();
        }

        public static void register(string endpoint, AndroidJavaProxy listener)
        {
            listeners[endpoint] = listener;
        }

        public static void send(string endpoint, string action, string data)
        {
            NativeModule module;
            if (Modules().TryGetValue(endpoint, out module))
            {
                module.OnMessage(endpoint, action, data);
            }
            else
            {
                Debug.Log("Native side: no module for " + endpoint + " (" + action + ")");
            }
        }

        internal static void Answer(string endpoint, string action, string data)
        {
            Host.Post(() =>
            {
                AndroidJavaProxy listener;
                if (listeners.TryGetValue(endpoint, out listener))
                {
                    listener.Invoke("onMessage", new object[] { action, data });
                }
            });
        }

        /// <summary>
        /// A fresh native side with new modules, as when the app starts again.
        /// </summary>
        internal static void Reset()
        {
            listeners.Clear();
            modules = null;
        }

        private static Dictionary<string, NativeModule> Modules()
        {
            if (modules == null)
            {
                modules = new Dictionary<string, NativeModule>();
                var types = typeof(NativeModule).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(NativeModule)) && !t.IsAbstract);
                foreach (var module in types.Select(t => (NativeModule)Activator.CreateInstance(t)))
                {
                    foreach (var endpoint in module.Endpoints)
                    {
                        modules[endpoint] = module;
                    }
                }
            }
            return modules;
        }
    }

    /// <summary>
    /// One native module: it takes the messages of the endpoints it names and answers them.
    /// </summary>
    public abstract class NativeModule
    {
        public abstract IEnumerable<string> Endpoints { get; }

        public abstract void OnMessage(string endpoint, string action, string data);

        protected void Answer(string endpoint, string action, string data)
        {
            MessageBridge.Answer(endpoint, action, data);
        }
    }
}
