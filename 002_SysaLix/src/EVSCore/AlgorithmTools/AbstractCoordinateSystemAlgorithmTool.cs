using SysaLix.Geometry;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>Base of the tools that set up a coordinate system for the tools that follow them.</summary>
    public abstract class AbstractCoordinateSystemAlgorithmTool : AbstractAlgorithmCanvasTool
    {
        public CoordinateSystemInfo CoordinateSystemInfo { get; set; }
    }
}
