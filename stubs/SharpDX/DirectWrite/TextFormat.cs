// Stands in for SharpDX.DirectWrite.TextFormat (SharpDX): the font family and size a layout starts with.
using System;

namespace SharpDX.DirectWrite
{
    public class TextFormat : IDisposable
    {
        public TextFormat(Factory factory, string fontFamilyName, float fontSize)
        {
            FontFamilyName = fontFamilyName;
            FontSize = fontSize;
        }

        public string FontFamilyName { get; }

        public float FontSize { get; }

        public void Dispose()
        {
        }
    }
}
