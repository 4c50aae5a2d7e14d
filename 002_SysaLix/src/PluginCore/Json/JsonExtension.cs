using Newtonsoft.Json;

namespace SysaLix.PluginCore.Json
{
    /// <summary>
    /// JSON over Newtonsoft.Json. A member whose declared type is an interface or a base class keeps
    /// its concrete class through a "$type" holding the class's JsonSerializeFlag guid.
    /// </summary>
    public static class JsonExtension
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new JsonSerializeFlagBinder(),
        };

        public static string Serialize<T>(this T obj)
        {
            return JsonConvert.SerializeObject(obj, typeof(T), Formatting.Indented, Settings);
        }

        public static T Deserialize<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        /// <summary>A deep copy: the object serialised and read back.</summary>
        public static T SerializingClone<T>(this T obj)
        {
            return Deserialize<T>(Serialize(obj));
        }
    }
}
