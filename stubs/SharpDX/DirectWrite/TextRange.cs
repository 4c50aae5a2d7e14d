// Stands in for SharpDX.DirectWrite.TextRange (SharpDX): a run of characters of a layout.
namespace SharpDX.DirectWrite
{
    public struct TextRange
    {
        public int StartPosition;
        public int Length;

        public TextRange(int startPosition, int length)
        {
            StartPosition = startPosition;
            Length = length;
        }
    }
}
