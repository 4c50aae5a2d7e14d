namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>A tool that works on a 3-D (height) image.</summary>
    public interface I3DAlgorithmTool
    {
    }
}
