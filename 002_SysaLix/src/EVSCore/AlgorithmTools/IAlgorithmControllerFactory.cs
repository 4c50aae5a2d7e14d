using System.Collections.Generic;
using SysaLix.EVSCore.Preprocessor;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>Hands out the algorithm tools and preprocessors that the plug-ins registered.</summary>
    public interface IAlgorithmControllerFactory
    {
        IEnumerable<AlgorithmToolInfo> AlgorithmToolInfos { get; }

        IEnumerable<PreprocessorInfo> PreprocessorInfos { get; }

        IEnumerable<AlgorithmToolInfo> GetAlgorithmToolInfosByCategory(string categoryCode);

        /// <summary>A new tool of the code, or null when no tool has that code.</summary>
        IAlgorithmTool GetAlgorithm(string code);

        /// <summary>A new preprocessor of the code, or null when none has that code.</summary>
        IPreprocessor GetPreprocessor(string code);
    }
}
