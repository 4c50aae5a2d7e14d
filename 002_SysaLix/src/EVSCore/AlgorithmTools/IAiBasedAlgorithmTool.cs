namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>Marks a tool that runs on the AI detector, which the program must load first.</summary>
    public interface IAiBasedAlgorithmTool
    {
    }
}
