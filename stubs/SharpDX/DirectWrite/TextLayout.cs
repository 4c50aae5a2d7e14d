// Stands in for SharpDX.DirectWrite.TextLayout (SharpDX): a text with its font, box and alignment,
// measured with GDI+. A layout here holds one font: a size or family set for a range applies to
// the whole text.
using System;
using System.Drawing;

namespace SharpDX.DirectWrite
{
    public class TextLayout : IDisposable
    {
        private static readonly Graphics Measurer = Graphics.FromImage(new Bitmap(1, 1));

        public TextLayout(Factory factory, string text, TextFormat textFormat, float maxWidth, float maxHeight)
        {
            Text = text;
            FontFamilyName = textFormat.FontFamilyName;
            FontSize = textFormat.FontSize;
            MaxWidth = maxWidth;
            MaxHeight = maxHeight;
        }

        public string Text { get; }

        public float MaxWidth { get; }

        public float MaxHeight { get; }

        public WordWrapping WordWrapping { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public ParagraphAlignment ParagraphAlignment { get; set; }

        internal string FontFamilyName { get; private set; }

        internal float FontSize { get; private set; }

        public TextMetrics Metrics
        {
            get
            {
                lock (Measurer)
                using (var font = CreateFont())
                {
                    // The text is measured as one unbounded line, without MaxWidth and without
                    // WordWrapping, which nothing here reads; DirectWrite measures it wrapped
                    // within MaxWidth.
                    var size = Measurer.MeasureString(Text, font, PointF.Empty, StringFormat.GenericTypographic);
                    return new TextMetrics { Width = size.Width, Height = size.Height };
                }
            }
        }

        public void SetFontSize(float fontSize, TextRange textRange)
        {
            FontSize = fontSize;
        }

        public void SetFontFamilyName(string fontFamilyName, TextRange textRange)
        {
            FontFamilyName = fontFamilyName;
        }

        internal Font CreateFont()
        {
            return new Font(FontFamilyName, Math.Max(FontSize, 0.1f), GraphicsUnit.Pixel);
        }

        public void Dispose()
        {
        }
    }
}
