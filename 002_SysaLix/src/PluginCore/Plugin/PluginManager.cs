using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SysaLix.Log;

namespace SysaLix.PluginCore.Plugin
{
    /// <summary>
    /// Loads the plug-in assemblies (SysaLix.Plugin.*.dll) from the program's folder, creates and
    /// initialises their controllers, and hands out the factories through which the program
    /// reaches what the plug-ins offer.
    /// </summary>
    public class PluginManager
    {
        public const string PluginFilePattern = "SysaLix.Plugin.*.dll";

        private readonly object _lock = new object();
        private readonly Dictionary<Type, object> _factories = new Dictionary<Type, object>();
        private readonly List<PluginController> _controllers = new List<PluginController>();
        private readonly HashSet<string> _loadedAssemblies = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static PluginManager Instance { get; } = new PluginManager();

        private PluginManager()
        {
        }

        /// <summary>Loads the plug-ins in the program's folder.</summary>
        public void LoadPlugins()
        {
            LoadPlugins(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// Loads every SysaLix.Plugin.*.dll in the folder that is not loaded yet, creates each
        /// controller class in it and calls its Init. A plug-in that fails is logged and skipped.
        /// </summary>
        public void LoadPlugins(string folder)
        {
            if (!Directory.Exists(folder))
            {
                LoggerHelper.Warn($"插件目录不存在: {folder}");
                return;
            }

            foreach (string file in Directory.GetFiles(folder, PluginFilePattern).OrderBy(x => x))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"插件加载失败: {file}", ex);
                    continue;
                }
                LoadPlugin(assembly);
            }
        }

        /// <summary>Creates and initialises the controllers of an assembly, once per assembly.</summary>
        private void LoadPlugin(Assembly assembly)
        {
            lock (_lock)
            {
                if (!_loadedAssemblies.Add(assembly.FullName))
                {
                    return;
                }
            }

            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                LoggerHelper.Error($"插件类型加载失败: {assembly.FullName}", ex.LoaderExceptions.FirstOrDefault() ?? ex);
                types = ex.Types.Where(x => x != null).ToArray();
            }

            foreach (Type type in types.Where(x => typeof(PluginController).IsAssignableFrom(x) && !x.IsAbstract
                                                    && x.GetConstructor(Type.EmptyTypes) != null))
            {
                try
                {
                    var controller = (PluginController)Activator.CreateInstance(type);
                    lock (_lock)
                    {
                        _controllers.Add(controller);
                    }
                    if (!controller.Init())
                    {
                        LoggerHelper.Warn($"插件初始化失败: {type.FullName}");
                    }
                    else
                    {
                        LoggerHelper.Info($"插件已加载: {type.FullName}");
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"插件初始化失败: {type.FullName}", ex);
                }
            }
        }

        /// <summary>Makes a factory available to GetFactory&lt;T&gt;(), replacing one registered before.</summary>
        public void RegisterFactory<T>(T factory) where T : class
        {
            lock (_lock)
            {
                _factories[typeof(T)] = factory;
            }
        }

        /// <summary>The factory registered for T, or null when no plug-in offers one.</summary>
        public T GetFactory<T>() where T : class
        {
            lock (_lock)
            {
                return _factories.TryGetValue(typeof(T), out object factory) ? (T)factory : null;
            }
        }
    }
}
