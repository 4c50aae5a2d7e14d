using System.Collections.Generic;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>Base of the tools that compute their outputs with a Lua script over other tools' results.</summary>
    public abstract class AbstractMathematicalOperationToolAlgorithmTool : AbstractAlgorithmCanvasTool, IMathematicalOperationTool
    {
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>();

        public string Script { get; set; }
    }
}
