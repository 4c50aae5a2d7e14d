using System;
using System.IO;

namespace SysaLix.EVSCore.AlgorithmTools
{
    public static class AlgorithmToolConstants
    {
        /// <summary>
        /// The folder of the algorithm settings (Preprocessor.json, AlgorithmTool.json,
        /// AlgorithmCategory.json): Config/AlgorithmCategory under the program's folder.
        /// </summary>
        public static readonly string AlgorithmCategoryFolder =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "AlgorithmCategory");
    }
}
