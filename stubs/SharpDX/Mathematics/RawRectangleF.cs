// Stands in for SharpDX.Mathematics.Interop.RawRectangleF (SharpDX): a rectangle by its edges.
namespace SharpDX.Mathematics.Interop
{
    public struct RawRectangleF
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public RawRectangleF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
