// Stands in for SharpDX.DirectWrite.TextMetrics (SharpDX): the measured size of a layout's text.
namespace SharpDX.DirectWrite
{
    public struct TextMetrics
    {
        public float Width;
        public float Height;
    }
}
