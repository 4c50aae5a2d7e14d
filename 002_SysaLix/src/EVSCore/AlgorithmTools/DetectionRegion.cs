namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>The region a preprocessor works in, usually the tool's detection ROI (an IRoiData).</summary>
    public class DetectionRegion
    {
        public object Region { get; set; }
    }
}
