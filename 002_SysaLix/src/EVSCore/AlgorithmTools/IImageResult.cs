using System.Collections.Generic;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>The state of one captured image: preprocessed or not, and the tools run on it.</summary>
    public interface IImageResult
    {
        bool IsPreProcessed { get; set; }

        IList<IAlgorithmTool> AlgorithmTools { get; set; }

        bool IsFinished { get; }

        bool IsNg { get; }
    }
}
