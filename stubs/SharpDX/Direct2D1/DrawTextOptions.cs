// Stands in for SharpDX.Direct2D1.DrawTextOptions (SharpDX): options of DrawTextLayout.
namespace SharpDX.Direct2D1
{
    public enum DrawTextOptions
    {
        None = 0,
    }
}
