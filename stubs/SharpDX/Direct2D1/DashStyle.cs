// Stands in for SharpDX.Direct2D1.DashStyle (SharpDX): the dash pattern of a stroke.
namespace SharpDX.Direct2D1
{
    public enum DashStyle
    {
        Solid = 0,
        Dash = 1,
        Dot = 2,
        DashDot = 3,
    }
}
