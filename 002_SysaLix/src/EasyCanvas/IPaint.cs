namespace SysaLix.EasyCanvas
{
    /// <summary>Something the canvas paints: a shape, a marker or the preview of a tool.</summary>
    public interface IPaint
    {
        void Paint(PaintContext e);
    }
}
