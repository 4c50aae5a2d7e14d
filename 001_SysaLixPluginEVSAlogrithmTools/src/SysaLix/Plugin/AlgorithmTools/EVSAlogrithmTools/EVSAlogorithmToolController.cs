/*
 * EVSAlogorithmToolController overrides the display metadata of registered preprocessors and
 * algorithm tools with entries read from JSON storage. Init first runs the base initialisation.
 * Then, for each stored entry, it finds the registered info with the same Code and copies
 * category, name, description, visibility and sequence onto it. Entries with no matching info are
 * logged as warnings and skipped.
 */
using System.Collections.Generic;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.EVSCore.Storage;
using SysaLix.Log;
using SysaLix.PluginCore.Plugin;

namespace SysaLix.Plugin.AlgorithmTools.EVSAlogrithmTools
{
    /// <summary>
    /// EVS算法控制器，通过在配置文件中设置相应算法的启用状态，来控制哪些算法可用。
    /// 为了便于配置，已内置"Preprocessor.json",和"AlgorithmTool.json"分别用来配置预处理和算能工具算法的启用状态。
    /// </summary>
    public class EVSAlogorithmToolController : AlgorithmController
    {
        /// <summary>
        /// Static, so every controller instance reads from the same storage folder.
        /// </summary>
        private static readonly IStorage Storage = new JsonStorage(AlgorithmToolConstants.AlgorithmCategoryFolder);

        private readonly string keyPreprocessor = "Preprocessor";
        private readonly string keyAlgorithmTool = "AlgorithmTool";

        public override bool Init()
        {
            var inited = base.Init();
            var preprocessorInfos = PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>().PreprocessorInfos;
            // A null load result is treated as an empty list, so no stored data means no
            // overrides.
            var preprocessors = Storage.Load<List<PreprocessorAttribute>>(keyPreprocessor) ??
                                new List<PreprocessorAttribute>();
            foreach (var attr in preprocessors)
            {
                // Only the first info with a matching Code is updated; if the stored list repeats
                // a Code, the later entry overwrites the earlier one.
                var info = preprocessorInfos.FirstOrDefault(x => x.Code == attr.Code);
                if (info == null)
                {
                    LoggerHelper.Warn(
                        $"未找到配置文件({keyPreprocessor}.json)中的预处理算法{attr.Name}({attr.Code})");
                    continue;
                }

                // All five fields are replaced, so a stored entry sets each of them, not only the
                // ones it means to change.
                info.CategoryCode = attr.CategoryCode;
                info.Name = attr.Name;
                info.Description = attr.Description;
                info.Visible = attr.Visible;
                info.Sequence = attr.Sequence;
            }

            var algorithmToolInfos = PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>().AlgorithmToolInfos;
            var algorithmTools = Storage.Load<List<AlgorithmToolAttribute>>(keyAlgorithmTool) ??
                                 new List<AlgorithmToolAttribute>();
            foreach (var attr in algorithmTools)
            {
                var info = algorithmToolInfos.FirstOrDefault(x => x.Code == attr.Code);
                if (info == null)
                {
                    LoggerHelper.Warn($"未找到配置文件({keyAlgorithmTool}.json)中的算法工具{attr.Name}({attr.Code})");
                    continue;
                }

                info.CategoryCode = attr.CategoryCode;
                info.Name = attr.Name;
                info.Description = attr.Description;
                info.Visible = attr.Visible;
                info.Sequence = attr.Sequence;
            }

            // Returns the base result unchanged; the overrides above never affect it.
            return inited;
        }
    }
}
