// Stands in for SharpDX.Mathematics.Interop.RawColor4 (SharpDX): a colour of four floats 0..1.
namespace SharpDX.Mathematics.Interop
{
    public struct RawColor4
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public RawColor4(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }
    }
}
