using System;

namespace SysaLix.PluginCore.Json
{
    /// <summary>
    /// Gives a class the fixed id that stands for its type in the JSON ($type), so that saved files
    /// do not depend on class, namespace or assembly names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class JsonSerializeFlagAttribute : Attribute
    {
        public JsonSerializeFlagAttribute(string guid)
        {
            Guid = guid;
        }

        public string Guid { get; }
    }
}
