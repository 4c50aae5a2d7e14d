/*
 * Shows one line of text as a canvas object whose box follows the measured text size. Assigning
 * TextContent rebuilds a DirectWrite layout. Each paint scales the font by the view scale and,
 * unless a resize is in progress, sets Width and Height from the layout metrics. When a resize
 * ends, the size change is turned into a new FontSize.
 */
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.Elements;
using SysaLix.EasyCanvas.Objects;
using SysaLix.EasyCanvas.Style;
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using Factory = SharpDX.DirectWrite.Factory;

namespace SysaLix.EVSLib.Canvas
{
    public class StringObject : RectObject
    {
        /// <summary>
        /// The object owns its own DirectWrite factory, format and layout, and releases all three
        /// in Dispose.
        /// </summary>
        readonly Factory _factory = new Factory(SharpDX.DirectWrite.FactoryType.Isolated);

        private readonly TextFormat _format;

        public string FontFamilyName
        {
            get => _fontFamilyName;
            set
            {
                _fontFamilyName = value;
                // Only an existing layout is updated here; a new layout picks up the name when
                // TextContent is next assigned.
                _layout?.SetFontFamilyName(FontFamilyName, _allRange);
            }
        }

        private string _fontFamilyName = "Arial Black";

        public string TextContent
        {
            get => _textContent;
            set
            {
                _textContent = value;

                // The old layout is released on every assignment, so null or empty text leaves no
                // layout and PaintNormal draws nothing.
                _layout?.Dispose();
                _layout = null;
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                _allRange = new TextRange(0, value.Length);
                _layout = new TextLayout(_factory, _textContent, _format, 0, 0)
                {
                    WordWrapping = WordWrapping.NoWrap,
                    TextAlignment = SharpDX.DirectWrite.TextAlignment.Center,
                    ParagraphAlignment = ParagraphAlignment.Center,
                };
                _layout.SetFontSize(FontSize, _allRange);
                _layout.SetFontFamilyName(FontFamilyName, _allRange);

            }
        }

        /// <summary>
        /// Kept in real units and passed to the layout, multiplied by the view scale, only at paint
        /// time.
        /// </summary>
        public float FontSize { get; set; } = 18;

        public StringObject()
        {
            _format = new TextFormat(_factory, FontFamilyName, FontSize);

            // 去掉编辑控制点

            foreach (var internalTool in InternalTools)
            {
                if (internalTool is PointHandle pointHandle)
                {
                    pointHandle.Visible = false;
                }
            }

        }

        private float _lastWidth;
        private float _lastHeight;

        protected override void OnChangeSizeBegin()
        {
            base.OnChangeSizeBegin();
            _lastWidth = Width;
            _lastHeight = Height;
            _changingSize = true;
        }

        protected override void OnChangeSizeEnd()
        {
            base.OnChangeSizeEnd();
            // The larger of the old/new ratios is used, so the text grows by the smaller growth
            // factor. Resizing 100x40 to 200x60 gives ratios 0.5 and 0.667, and FontSize 18
            // becomes 18 / 0.667 = 27.
            var factorW = _lastWidth / Width;
            var factorH = _lastHeight / Height;
            FontSize = FontSize / (factorW > factorH ? factorW : factorH);
            _changingSize = false;
        }

        private bool _changingSize;

        private TextLayout _layout;
        private TextRange _allRange;
        private string _textContent;

        public override void PaintNormal(PaintContext e)
        {
            if (_layout == null)
            {
                return;
            }
            using (var brush = e.RenderTarget.CreateSolidColorBrush(Style.Stroke.Color.ToD2DColor()))
            {
                _layout.SetFontSize(FontSize * e.ViewPort.Scale, _allRange);
                // While a resize is in progress the user's box is kept; otherwise the box snaps to
                // the measured text size converted back to real units.
                if (!_changingSize)
                {
                    var metrics = _layout.Metrics;
                    Width = metrics.Width / e.ViewPort.Scale;
                    Height = metrics.Height / e.ViewPort.Scale;
                }
                e.RenderTarget.DrawTextLayout(default, _layout, brush, DrawTextOptions.None);
            }

            Geometry = CreateGeometry(e.Factory, e.ViewPort);
        }

        public override void PaintSelected(PaintContext e)
        {
            var isSelected = Selected || Captured;
            var isHover = IsMouseHover;

            var lineStyle = isSelected ? StyleSelected.Stroke : isHover ? StyleHover.Stroke : Style.Stroke;
            Geometry = CreateGeometry(e.Factory, e.ViewPort);

            if (Geometry == null)
            {
                return;
            }

            using (var brush = new SolidColorBrush(e.RenderTarget, lineStyle.Color.ToD2DColor()))
            {
                e.RenderTarget.DrawGeometry(Geometry, brush);

            }

            PaintNormal(e);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _layout?.Dispose();
            _format?.Dispose();
            _factory?.Dispose();
        }
    }
}
