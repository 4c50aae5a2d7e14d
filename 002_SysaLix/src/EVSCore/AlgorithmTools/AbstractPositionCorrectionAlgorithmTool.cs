using Newtonsoft.Json;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// Base of the position-correction tools: each run finds the part and stores in
    /// PositionCorrectionInfo the matrix that moves the regions of the tools that follow it.
    /// </summary>
    public abstract class AbstractPositionCorrectionAlgorithmTool : AbstractAlgorithmCanvasTool
    {
        public PositionCorrectionInfo PositionCorrectionInfo { get; set; } = new PositionCorrectionInfo();

        [JsonIgnore]
        public float[] TransformMatrix => PositionCorrectionInfo.TransformMatrix;

        [JsonIgnore]
        public float ReferencePointX => PositionCorrectionInfo.ReferencePoint.X;

        [JsonIgnore]
        public float ReferencePointY => PositionCorrectionInfo.ReferencePoint.Y;
    }
}
