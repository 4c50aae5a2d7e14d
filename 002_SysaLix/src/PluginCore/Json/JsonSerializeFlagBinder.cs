using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Serialization;

namespace SysaLix.PluginCore.Json
{
    /// <summary>
    /// Writes the JsonSerializeFlag guid as the type name of the classes that have one (the usual
    /// "type, assembly" name for the others), and finds the class of a guid among the loaded assemblies.
    /// </summary>
    internal class JsonSerializeFlagBinder : ISerializationBinder
    {
        private readonly DefaultSerializationBinder _defaultBinder = new DefaultSerializationBinder();
        private readonly object _lock = new object();
        private Dictionary<string, Type> _typesByGuid = new Dictionary<string, Type>();

        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            JsonSerializeFlagAttribute flag = serializedType.GetCustomAttribute<JsonSerializeFlagAttribute>(false);
            if (flag == null)
            {
                _defaultBinder.BindToName(serializedType, out assemblyName, out typeName);
                return;
            }
            assemblyName = null;
            typeName = flag.Guid;
        }

        public Type BindToType(string assemblyName, string typeName)
        {
            if (assemblyName == null)
            {
                lock (_lock)
                {
                    // Plug-ins load after the first scan, so an unknown guid scans the assemblies again.
                    if (!_typesByGuid.TryGetValue(typeName, out Type type))
                    {
                        _typesByGuid = ScanAssemblies();
                        _typesByGuid.TryGetValue(typeName, out type);
                    }
                    if (type != null)
                    {
                        return type;
                    }
                }
            }
            return _defaultBinder.BindToType(assemblyName, typeName);
        }

        private static Dictionary<string, Type> ScanAssemblies()
        {
            Assembly own = typeof(JsonSerializeFlagAttribute).Assembly;
            string ownName = own.GetName().Name;
            Dictionary<string, Type> types = new Dictionary<string, Type>();
            // Only assemblies that reference this one can carry the attribute.
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => !x.IsDynamic && (x == own || x.GetReferencedAssemblies().Any(r => r.Name == ownName))))
            {
                Type[] assemblyTypes;
                try
                {
                    assemblyTypes = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    assemblyTypes = ex.Types.Where(x => x != null).ToArray();
                }
                foreach (Type type in assemblyTypes)
                {
                    JsonSerializeFlagAttribute flag = type.GetCustomAttribute<JsonSerializeFlagAttribute>(false);
                    if (flag != null)
                    {
                        types[flag.Guid] = type;
                    }
                }
            }
            return types;
        }
    }
}
