// Stands in for SharpDX.DirectWrite.TextAlignment (SharpDX): horizontal placement in the layout box.
namespace SharpDX.DirectWrite
{
    public enum TextAlignment
    {
        Center = 2,
    }
}
