// Stands in for SharpDX.Direct2D1.FigureEnd (SharpDX): whether a figure is closed.
namespace SharpDX.Direct2D1
{
    public enum FigureEnd
    {
        Open = 0,
        Closed = 1,
    }
}
