/*
 * Draws one line of centred text with DirectWrite, owning a factory, format and layout that
 * Dispose releases together. Setting TextContent rebuilds the layout. Paint refreshes the font
 * size from the current zoom, prepends a translate-rotate-translate frame to the render target's
 * transform, draws, then restores the saved transform.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using SharpDX.DirectWrite;

namespace SysaLix.EasyCanvas.Shapes
{
    /// <summary>
    /// A one-line text centred on Location (image coordinates), turned by Angle and then moved by
    /// Offset (view pixels, in the turned frame). With ScaleFont the font grows with the zoom;
    /// without it FontSize is in view pixels.
    /// </summary>
    public class TextShape : ShapeBase
    {
        private readonly Factory _factory = new Factory(FactoryType.Isolated);
        private readonly TextFormat _format;
        private TextLayout _layout;
        private string _textContent;
        /// <summary>
        /// Zoom of the last Paint, 1 before the first; it lets text set between paints get the
        /// zoomed font size at once.
        /// </summary>
        private float _scale = 1f;

        public TextShape()
        {
            // Runs before any object initializer, so the format always gets the default 12; the
            // size actually drawn is set on the layout with SetFontSize.
            _format = new TextFormat(_factory, "Arial", FontSize);
        }

        public bool ScaleFont { get; set; } = true;

        public float FontSize { get; set; } = 12f;

        public PointF Location { get; set; }

        public float Angle { get; set; }

        public PointF Offset { get; set; }

        public string TextContent
        {
            get => _textContent;
            set
            {
                _textContent = value;
                _layout?.Dispose();
                // Null or empty text leaves no layout, so Paint draws nothing. The zero-size box
                // with centre alignments puts the text's middle on the layout origin.
                _layout = string.IsNullOrEmpty(value)
                    ? null
                    : new TextLayout(_factory, value, _format, 0, 0)
                    {
                        WordWrapping = WordWrapping.NoWrap,
                        TextAlignment = TextAlignment.Center,
                        ParagraphAlignment = ParagraphAlignment.Center,
                    };
                // value.Length is read only when a layout exists, so null text does not throw
                // here.
                _layout?.SetFontSize(ScaleFont ? FontSize * _scale : FontSize, new TextRange(0, value.Length));
            }
        }

        /// <summary>The size of the text in view pixels; null while there is no text.</summary>
        public TextMetrics? Metrics => _layout?.Metrics;

        public override void Paint(PaintContext e)
        {
            if (_layout == null)
            {
                return;
            }

            _scale = e.ViewPort.Scale;
            // Example: FontSize 12 at Scale 2.5 draws at 30 with ScaleFont, and at 12 without it.
            _layout.SetFontSize(ScaleFont ? FontSize * _scale : FontSize, new TextRange(0, _textContent.Length));
            var saved = e.RenderTarget.Transform;
            using (var frame = new Matrix())
            {
                // Each call prepends, so a point is moved by Offset, then rotated, then moved to
                // origin; at Angle 90 an Offset of (0,10) ends up as (-10,0).
                var origin = Location.ScalePoint(_scale);
                frame.Translate(origin.X, origin.Y);
                frame.Rotate(Angle);
                frame.Translate(Offset.X, Offset.Y);
                e.RenderTarget.PrependTransform(frame);
            }
            using (var brush = e.RenderTarget.CreateSolidColorBrush(Style.Stroke.Color.ToD2DColor()))
            {
                // The frame already places the text, so the layout is drawn at (0,0).
                e.RenderTarget.DrawTextLayout(default, _layout, brush, SharpDX.Direct2D1.DrawTextOptions.None);
            }
            // Restoring keeps the rotation and offset from reaching whatever is drawn next.
            e.RenderTarget.Transform = saved;
        }

        public override void Dispose()
        {
            _layout?.Dispose();
            _format.Dispose();
            _factory.Dispose();
        }
    }
}
