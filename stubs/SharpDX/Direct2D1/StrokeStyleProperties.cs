// Stands in for SharpDX.Direct2D1.StrokeStyleProperties (SharpDX): the description of a stroke style.
namespace SharpDX.Direct2D1
{
    public struct StrokeStyleProperties
    {
        public DashStyle DashStyle;
    }
}
