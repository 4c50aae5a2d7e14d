/*
 * Holds the program's one table of algorithm tools and one of preprocessors, both keyed by code
 * and guarded by a single lock. Each plug-in's Register call fills them from its assembly through
 * reflection. GetAlgorithm and GetPreprocessor look a code up under that lock and then build a new
 * instance outside it. The info properties hand out copies, so callers can enumerate while another
 * plug-in registers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.Log;
using SysaLix.PluginCore.Plugin;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// The factory that every AlgorithmController registers its tools and preprocessors in; one
    /// per program, handed out by PluginManager.GetFactory&lt;IAlgorithmControllerFactory&gt;().
    /// </summary>
    public class AlgorithmControllerFactory : IAlgorithmControllerFactory
    {
        /// <summary>
        /// Guards both dictionaries; every read and write of them takes this lock.
        /// </summary>
        private readonly object _lock = new object();
        private readonly Dictionary<string, AlgorithmToolInfo> _algorithmToolInfos = new Dictionary<string, AlgorithmToolInfo>();
        private readonly Dictionary<string, PreprocessorInfo> _preprocessorInfos = new Dictionary<string, PreprocessorInfo>();

        public IEnumerable<AlgorithmToolInfo> AlgorithmToolInfos
        {
            get
            {
                lock (_lock)
                {
                    // Copies the values while the lock is held, so a later Register cannot change
                    // the collection the caller is iterating.
                    return _algorithmToolInfos.Values.ToList();
                }
            }
        }

        public IEnumerable<PreprocessorInfo> PreprocessorInfos
        {
            get
            {
                lock (_lock)
                {
                    return _preprocessorInfos.Values.ToList();
                }
            }
        }

        /// <summary>A new tool of the code through the program's factory (null when unknown).</summary>
        public static IAlgorithmTool CreateAlgorithmTool(string code)
        {
            return PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>()?.GetAlgorithm(code);
        }

        public IEnumerable<AlgorithmToolInfo> GetAlgorithmToolInfosByCategory(string categoryCode)
        {
            // Filters a snapshot, so the category lookup does not hold the lock.
            return AlgorithmToolInfos.Where(x => x.CategoryCode == categoryCode).ToList();
        }

        public IAlgorithmTool GetAlgorithm(string code)
        {
            AlgorithmToolInfo info;
            lock (_lock)
            {
                // The null check comes first because Dictionary.TryGetValue throws on a null key;
                // an unknown or null code gives null.
                if (code == null || !_algorithmToolInfos.TryGetValue(code, out info))
                {
                    return null;
                }
            }
            // Runs outside the lock, so a tool constructor never blocks other lookups. This
            // succeeds because Register only admits types that implement IAlgorithmTool and have a
            // public parameterless constructor.
            var tool = (IAlgorithmTool)Activator.CreateInstance(info.ToolType);
            tool.ToolInfo = info;
            // A new tool whose class gives no regions starts with the default detection rectangle.
            if (tool is ICanvasToolRequired canvasTool && canvasTool.CanvasTools == null)
            {
                // Only a tool whose constructor left CanvasTools null gets this default; tools
                // that set their own list keep it.
                canvasTool.CanvasTools = AbstractAlgorithmCanvasTool.GetRoiToolInfos();
            }
            return tool;
        }

        public IPreprocessor GetPreprocessor(string code)
        {
            PreprocessorInfo info;
            lock (_lock)
            {
                if (code == null || !_preprocessorInfos.TryGetValue(code, out info))
                {
                    return null;
                }
            }
            return (IPreprocessor)Activator.CreateInstance(info.PreprocessorType);
        }

        /// <summary>
        /// Registers every class of the assembly that carries [AlgorithmTool] or [Preprocessor],
        /// with the values of its attribute; a code registered before is replaced.
        /// </summary>
        public void Register(Assembly assembly)
        {
            Type[] types;
            try
            {
                // A partly loadable assembly throws here; the catch logs the first loader error
                // and keeps the types that did load.
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                LoggerHelper.Error($"算法类型加载失败: {assembly.FullName}", ex.LoaderExceptions.FirstOrDefault() ?? ex);
                types = ex.Types.Where(x => x != null).ToArray();
            }

            lock (_lock)
            {
                // Abstract types and types without a public parameterless constructor are skipped,
                // since Activator could not create them later. A type with both attributes is
                // registered in both tables.
                foreach (Type type in types.Where(x => !x.IsAbstract && x.GetConstructor(Type.EmptyTypes) != null))
                {
                    // Inherit is false, so a subclass without its own attribute is not registered.
                    var toolAttribute = type.GetCustomAttribute<AlgorithmToolAttribute>(false);
                    if (toolAttribute != null && typeof(IAlgorithmTool).IsAssignableFrom(type))
                    {
                        var info = new AlgorithmToolInfo(toolAttribute, type);
                        // The key falls back to the class name when the attribute gives no code,
                        // as AlgorithmToolInfo does. An existing code is overwritten, so the last
                        // registered assembly wins.
                        _algorithmToolInfos[info.Code] = info;
                    }

                    var preprocessorAttribute = type.GetCustomAttribute<PreprocessorAttribute>(false);
                    if (preprocessorAttribute != null && typeof(IPreprocessor).IsAssignableFrom(type))
                    {
                        var info = new PreprocessorInfo(preprocessorAttribute, type);
                        _preprocessorInfos[info.Code] = info;
                    }
                }
            }
        }
    }
}
