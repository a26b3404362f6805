// Stand-in for Unity's platform services: Application, Screen, SystemInfo, Debug, Resources,
// TextAsset and JsonUtility. Values a device would give are plain settable statics here, so a run
// or test can set them. Written from the project's calls only; JSON work is handed to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        ChineseSimplified,
        Dutch,
        English,
        French,
        German,
        Italian,
        Japanese,
        Polish,
        Portuguese,
        Russian,
        Swedish
    }

    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        private static readonly string Root = Path.Combine(Path.GetTempPath(), "unity-standin");

        /// <summary>
        /// Every URL the game asked the phone to open, in order.
        /// </summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static string temporaryCachePath { get; set; } = Path.Combine(Root, "cache");

        public static string persistentDataPath { get; set; } = Path.Combine(Root, "data");

        public static string version { get; set; } = "1.0";

        /// <summary>
        /// The app's package name, as its store page knows it.
        /// </summary>
        public static string identifier { get; set; } = "com.lorvivio.backgammon";

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("Application.OpenURL " + url);
        }

        /// <summary>
        /// What the device's advertising id service answers (id, tracking enabled, error). Null, as
        /// on a platform without one, makes the request return false and call nothing.
        /// </summary>
        public static (string Id, bool TrackingEnabled, string Error)? AdvertisingIdentifier { get; set; }

        /// <summary>
        /// Answers with AdvertisingIdentifier on the next frame.
        /// </summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            var answer = AdvertisingIdentifier;
            if (answer == null)
            {
                return false;
            }
            Host.Post(() => delegateMethod(answer.Value.Id, answer.Value.TrackingEnabled, answer.Value.Error));
            return true;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = Guid.NewGuid().ToString("N");

        public static string deviceModel { get; set; } = "Stand-in phone";

        public static string operatingSystem { get; set; } = "Android OS 13";
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>
        /// The folder that stands for the game's Resources: the data files shipped beside the
        /// build.
        /// </summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };

        /// <summary>
        /// Text assets are read from Root by path without extension; there is no other kind of
        /// asset here, so anything else loads as null, as a missing asset does in Unity.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(TextAsset))
            {
                return null;
            }
            var file = TextExtensions.Select(e => Path.Combine(Root, path + e)).FirstOrDefault(File.Exists);
            return file == null ? null : (T)(Object)new TextAsset(File.ReadAllText(file));
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    /// <summary>
    /// Unity's field rules: public and [SerializeField] fields (never properties) of
    /// [Serializable] types, lists and arrays; ISerializationCallbackReceiver is honoured.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Settings);
        }

        private class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => Host.IsSerialized(f) && IsSerializable(f.FieldType)));
                }
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Ignored = false;
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            private static bool IsSerializable(Type type)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                {
                    return true;
                }
                if (type.IsArray)
                {
                    return IsSerializable(type.GetElementType());
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return IsSerializable(type.GetGenericArguments()[0]);
                }
                return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type)
                       && !(type.Namespace ?? "").StartsWith("System");
            }
        }
    }
}
