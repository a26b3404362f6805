// Stand-in for the Unity player loop, scene loading and Object.Instantiate. Unity is the host of
// the game: here a run or test plays that part through Host (Frame, RunFrames, Scenes, Reset),
// which is the stand-in's own API and not Unity's. Written from the project's calls only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly Queue<Action> posted = new Queue<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static int loading;
        private static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();

        /// <summary>
        /// What the scene files would hold: a run or test registers, per scene name, the code that
        /// builds that scene's objects. A scene with no entry loads empty.
        /// </summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        /// <summary>
        /// Runs an action on the main thread at the start of the next frame, as the engine does with
        /// messages from the phone's native side. Safe to call from any thread.
        /// </summary>
        public static void Post(Action action)
        {
            lock (posted)
            {
                posted.Enqueue(action);
            }
        }

        /// <summary>
        /// One frame: posted messages, Start, Update, coroutines, then the destroys of the frame.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            while (true)
            {
                Action action;
                lock (posted)
                {
                    if (posted.Count == 0)
                    {
                        break;
                    }
                    action = posted.Dequeue();
                }
                action();
            }
            var live = Behaviours().ToList();
            foreach (var b in live.Where(b => !b.started))
            {
                if (IsRunning(b) && !b.started)
                {
                    b.started = true;
                    SendMessage(b, "Start");
                }
            }
            // Only Start and Update are sent; unlike Unity's player loop there is no FixedUpdate
            // or LateUpdate, so such methods never run here.
            foreach (var b in live)
            {
                if (IsRunning(b))
                {
                    SendMessage(b, "Update");
                }
            }
            foreach (var b in live)
            {
                if (b.destroyed || !b.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in b.coroutines.ToList())
                {
                    // A routine started this frame already ran to its first yield.
                    if (b.coroutines.Contains(c) && c.startFrame != Time.frameCount)
                    {
                        c.Step(deltaTime);
                    }
                }
                b.coroutines.RemoveAll(c => c.done);
            }
            foreach (var obj in toDestroy.ToList())
            {
                DestroyNow(obj);
            }
            toDestroy.Clear();
        }

        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                Frame(deltaTime);
            }
        }

        /// <summary>
        /// Runs frames until the condition holds; false when it still fails after maxFrames.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Frame(deltaTime);
            }
            return condition();
        }

        /// <summary>
        /// Forgets every object (without their OnDestroy) and all pending work, as a fresh start of
        /// the player.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in Objects)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
            Objects.Clear();
            toDestroy.Clear();
            lock (posted)
            {
                posted.Clear();
            }
            Scenes.Clear();
            Native.MessageBridge.Reset();
            SceneManagement.SceneManager.activeScene = null;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
        }

        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Objects.ToList().SelectMany(go => go.components.OfType<MonoBehaviour>().ToList());
        }

        private static bool IsRunning(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void SendMessage(Component component, string message)
        {
            var type = component.GetType();
            MethodInfo method;
            if (!messages.TryGetValue((type, message), out method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                // The exception leaves Frame with the rest of the frame undone, unlike Unity,
                // which logs an exception thrown by a message and goes on with the next component.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// Awake (once) and OnEnable for a component whose object is active in the hierarchy.
        /// While a scene loads, Awake waits until all its objects exist.
        /// </summary>
        internal static void Activate(Component component)
        {
            var b = component as MonoBehaviour;
            if (b == null)
            {
                return;
            }
            if (loading > 0)
            {
                if (!pendingAwake.Contains(b))
                {
                    pendingAwake.Add(b);
                }
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                SendMessage(b, "OnEnable");
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (go.activeInHierarchy)
                {
                    Activate(c);
                }
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    ActivateTree(child.gameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                b.coroutines.Clear();
                if (b.awoken && b.enabled)
                {
                    SendMessage(b, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (obj != null && !toDestroy.Contains(obj))
            {
                toDestroy.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (var c in go.components.ToList())
                {
                    DestroyComponent(c);
                }
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                Objects.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.coroutines.Clear();
                if (b.awoken)
                {
                    if (b.enabled && b.gameObject.activeInHierarchy)
                    {
                        SendMessage(b, "OnDisable");
                    }
                    SendMessage(b, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        /// <summary>
        /// The scene being built, or else the active one: what a new object belongs to.
        /// </summary>
        internal static string CurrentScene
        {
            get { return building ?? SceneManagement.SceneManager.activeScene; }
        }

        private static string building;

        internal static void LoadScene(string sceneName, bool additive)
        {
            if (!additive)
            {
                foreach (var go in Objects.Where(o => o.transform.parent == null && !o.keptOnLoad).ToList())
                {
                    DestroyNow(go);
                }
                SceneManagement.SceneManager.activeScene = sceneName;
            }
            Action build;
            if (!Scenes.TryGetValue(sceneName, out build))
            {
                Debug.Log("Scene '" + sceneName + "' has no content here; it loads empty.");
                return;
            }
            var outer = building;
            building = sceneName;
            loading++;
            try
            {
                build();
            }
            finally
            {
                loading--;
            }
            try
            {
                var awake = pendingAwake.ToList();
                pendingAwake.Clear();
                foreach (var b in awake)
                {
                    if (!b.destroyed && b.gameObject.activeInHierarchy)
                    {
                        Activate(b);
                    }
                }
            }
            finally
            {
                building = outer;
            }
        }

        internal static void UnloadScene(string sceneName)
        {
            foreach (var go in Objects.Where(o => o.transform.parent == null && !o.keptOnLoad && o.scene == sceneName).ToList())
            {
                DestroyNow(go);
            }
        }

        /// <summary>
        /// Object.Instantiate: copies the object's whole tree. Public and [SerializeField] fields are
        /// copied the way Unity serializes them: references into the copied tree point at the copies,
        /// lists, arrays and [Serializable] classes are copied by value, and other fields keep the
        /// values the new component's constructor gives them.
        /// </summary>
        internal static T Clone<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Anything that is neither a GameObject nor a Component comes back as the same
                // object, unlike Unity's Instantiate, which copies any Object, a ScriptableObject
                // for one.
                return original;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CloneTree(source, null, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, (Component)pair.Value, from.GetType(), map);
                }
            }
            if (copy.activeInHierarchy)
            {
                ActivateTree(copy);
            }
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(parent == null ? source.name + "(Clone)" : source.name);
            copy.tag = source.tag;
            if (!source.activeSelf)
            {
                copy.SetActive(false);
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            foreach (var c in source.components.Skip(1))
            {
                var component = (Component)Activator.CreateInstance(c.GetType(), true);
                component.gameObject = copy;
                copy.components.Add(component);
                map[c] = component;
            }
            foreach (var child in source.transform.children)
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                    {
                        object value;
                        if (TryCopyValue(field.GetValue(from), field.FieldType, map, out value))
                        {
                            field.SetValue(to, value);
                        }
                    }
                }
            }
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            // UnityEvent fields are left out, so a copy keeps what its constructor gives them,
            // while Unity serializes them and so copies their listeners on Instantiate.
            return !field.IsInitOnly && !field.IsNotSerialized
                   && (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                   && !typeof(Delegate).IsAssignableFrom(field.FieldType)
                   && !typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType);
        }

        private static bool TryCopyValue(object value, Type declared, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || declared.IsPrimitive || declared.IsEnum || value is string)
            {
                return true;
            }
            if (value is Object unityObject)
            {
                Object mapped;
                copy = map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
                return true;
            }
            if (value is Array array)
            {
                var element = array.GetType().GetElementType();
                var result = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    TryCopyValue(array.GetValue(i), element, map, out item);
                    result.SetValue(item, i);
                }
                copy = result;
                return true;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.GetGenericArguments()[0];
                var result = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    object itemCopy;
                    TryCopyValue(item, element, map, out itemCopy);
                    result.Add(itemCopy);
                }
                copy = result;
                return true;
            }
            // Any struct is copied whole, serializable or not, while Unity copies only structs it
            // can serialize and leaves the others uncopied.
            if (type.IsValueType)
            {
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                copy = Activator.CreateInstance(type);
                CopyFields(value, copy, type, map);
                return true;
            }
            return false;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }

}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static string activeScene;

        /// <summary>
        /// Builds the named scene from Host.Scenes; its objects wake once all of them exist. A
        /// single load first unloads every object not kept with DontDestroyOnLoad.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // The load happens within this call, so the old objects are gone and the new ones
            // awake before it returns, while Unity completes a LoadScene on the next frame.
            Host.LoadScene(sceneName, mode == LoadSceneMode.Additive);
        }

        /// <summary>
        /// Destroys the root objects of that scene at once.
        /// </summary>
        public static void UnloadSceneAsync(string sceneName)
        {
            // Unlike Unity's UnloadSceneAsync, nothing is returned, so there is no AsyncOperation
            // to wait on.
            Host.UnloadScene(sceneName);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(activeScene);
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }
}
