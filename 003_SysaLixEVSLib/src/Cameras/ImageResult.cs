/*
 * Aggregates the state of a frame's algorithm tools into finished and NG flags, alongside the flag
 * that records whether preprocessing has been done.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;
using System.Collections.Generic;
using System.Linq;

namespace SysaLix.EVSLib.Cameras
{
    [JsonSerializeFlag("48a1511b-5652-4ce7-b493-bb143f0c081a")]
    public class ImageResult : IImageResult
    {
        public bool IsPreProcessed { get; set; }
        public IList<IAlgorithmTool> AlgorithmTools { get; set; }

        public bool IsFinished
        {
            get
            {
                if (AlgorithmTools != null)
                {
                    // A cancelled tool counts as finished. A null list gives false, but an empty
                    // list gives true, because All is true when there are no items.
                    return AlgorithmTools.All(algorithmTool => algorithmTool.IsCancelExecute || algorithmTool.IsFinished);
                }
                return false;
            }
        }

        public bool IsNg
        {
            get
            {
                if (AlgorithmTools != null)
                {
                    // True as soon as any tool reports NG. Both a null list and an empty list give
                    // false.
                    return AlgorithmTools.Any(algorithmTool => algorithmTool.IsNg);
                }
                return false;
            }
        }
    }
}
