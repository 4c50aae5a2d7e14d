using System.Collections.Generic;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>A tool that works on regions drawn on the canvas and hands out shapes for its result.</summary>
    public interface ICanvasToolRequired
    {
        List<CanvasToolInfo> CanvasTools { get; set; }

        bool CanChangeRoi { get; }

        IList<IOutputRoiData> OutputRoiData { get; }
    }
}
