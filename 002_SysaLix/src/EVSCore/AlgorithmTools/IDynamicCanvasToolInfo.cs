namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>A canvas tool whose user may add and remove detect regions; it keeps its own list of them.</summary>
    public interface IDynamicCanvasToolInfo
    {
        void AddCanvasToolInfo(CanvasToolInfo canvasToolInfo);

        bool RemoveCanvasToolInfo(CanvasToolInfo canvasToolInfo);
    }
}
