// Stand-in for UnityEngine.Resources and JsonUtility: ScriptableObject assets are created and
// filled from <Resources folder>/<path>.json; prefabs and other assets are the ones the host
// registered under a path. JsonUtility hands on to Newtonsoft.Json with Unity's field rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        /// <summary>
        /// A handler added after Complete has run is never called in this stub, unlike Unity, which
        /// calls such a late handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public class UnityException : Exception
    {
    }

    /// <summary>A text file of the Resources folder (here: the JSON file at the asset's path).</summary>
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        /// <summary>The folder of the JSON assets (not Unity API); by default Resources/ beside the program.</summary>
        public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Registers an asset (a prefab, a sprite) under a path, as the project's Resources folder holds it (host only).</summary>
        public static void Register(string path, Object asset) => Registered[Key(path)] = asset;

        internal static void ResetCache()
        {
            Registered.Clear();
            Loaded.Clear();
        }

        private static string Key(string path) => path.Replace('\\', '/');

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = Key(path);
            if (Registered.TryGetValue(key, out var asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (Loaded.TryGetValue(key, out asset) && asset && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            var file = Path.Combine(Folder, key + ".json");
            if (systemTypeInstance == typeof(TextAsset) && File.Exists(file))
            {
                return Loaded[key] = new TextAsset { name = Path.GetFileName(key), text = File.ReadAllText(file) };
            }
            if (!typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAbstract || !File.Exists(file))
            {
                return null;
            }
            asset = ScriptableObject.Create(systemTypeInstance, so =>
            {
                so.name = Path.GetFileName(key);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
            });
            return Loaded[key] = asset;
        }

        /// <summary>The asset is ready on the next frame.</summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var request = new ResourceRequest { asset = Load(path, type) };
            SceneManagement.SceneManager.Defer(request.Complete);
            return request;
        }

        /// <summary>
        /// This stub frees nothing, unlike Unity, which unloads assets that nothing references any
        /// more: Loaded keeps every asset, and the operation only completes at the start of the
        /// next frame.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            SceneManagement.SceneManager.Defer(op.Complete);
            return op;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// An asset reference in a JSON asset: a Resources path string, loaded with Resources.Load,
        /// or, for a ScriptableObject, the object's own fields inline (a sub-asset).
        /// </summary>
        private sealed class AssetReference : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                switch (reader.TokenType)
                {
                    case JsonToken.String:
                        return Resources.Load((string)reader.Value, objectType);
                    case JsonToken.StartObject when typeof(ScriptableObject).IsAssignableFrom(objectType):
                        var json = Newtonsoft.Json.Linq.JObject.Load(reader).ToString();
                        return ScriptableObject.Create(objectType, so => FromJsonOverwrite(json, so));
                    default:
                        reader.Skip();
                        return null;
                }
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
                writer.WriteValue(value is Object o && o ? o.name : null);
        }

        /// <summary>Unity's rules: public fields and [SerializeField] fields, no properties.</summary>
        private sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized &&
                                    !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                }
                return fields;
            }

            /// <summary>Unity builds serialized objects without calling a constructor that takes arguments.</summary>
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                {
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            Converters = { new AssetReference() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// Unity's FromJson rejects types derived from UnityEngine.Object, such as MonoBehaviour
        /// and ScriptableObject, and asks for FromJsonOverwrite instead; this stub has no such
        /// check and passes every type to Newtonsoft.Json.
        /// </summary>
        public static object FromJson(string json, Type type) => JsonConvert.DeserializeObject(json, type, Settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) =>
            JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
    }
}
