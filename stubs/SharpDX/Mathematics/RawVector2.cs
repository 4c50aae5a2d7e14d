// Stands in for SharpDX.Mathematics.Interop.RawVector2 (SharpDX): a point of two floats.
namespace SharpDX.Mathematics.Interop
{
    public struct RawVector2
    {
        public float X;
        public float Y;

        public RawVector2(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
