// Stands in for SharpDX.Direct2D1.FigureBegin (SharpDX): whether a figure is filled.
namespace SharpDX.Direct2D1
{
    public enum FigureBegin
    {
        Filled = 0,
        Hollow = 1,
    }
}
