namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>Base of the 3-D measuring tools, which measure relative to a datum-plane tool.</summary>
    public abstract class Abstract3DAlgorithmTool : AbstractAlgorithmCanvasTool, I3DAlgorithmTool
    {
    }
}
