using SysaLix.EVSCore.Common;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>A tool that learns a template from the reference image before it runs.</summary>
    public interface ITemplateAlgorithmTool
    {
        OperationResult LoadTemplate();
    }
}
