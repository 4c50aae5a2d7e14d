namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>Marks a tool that computes over the results of the other tools, so it runs after them.</summary>
    public interface IMathematicalOperationTool
    {
    }
}
