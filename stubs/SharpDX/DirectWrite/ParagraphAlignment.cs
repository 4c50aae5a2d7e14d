// Stands in for SharpDX.DirectWrite.ParagraphAlignment (SharpDX): vertical placement in the layout box.
namespace SharpDX.DirectWrite
{
    public enum ParagraphAlignment
    {
        Center = 2,
    }
}
