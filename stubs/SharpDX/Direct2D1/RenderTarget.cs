// Stands in for SharpDX.Direct2D1.RenderTarget (SharpDX): the surface that lines, geometries and
// text are drawn on. Here it draws on a GDI+ Graphics (a control's paint or a bitmap's).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using SharpDX.DirectWrite;
using SharpDX.Mathematics.Interop;

namespace SharpDX.Direct2D1
{
    public class RenderTarget : IDisposable
    {
        private readonly Graphics _graphics;

        public RenderTarget(Factory factory, Graphics graphics)
        {
            Factory = factory;
            _graphics = graphics;
        }

        public Factory Factory { get; }

        public RawMatrix3x2 Transform
        {
            get
            {
                using (var matrix = _graphics.Transform)
                {
                    var e = matrix.Elements;
                    return new RawMatrix3x2(e[0], e[1], e[2], e[3], e[4], e[5]);
                }
            }
            set => _graphics.Transform = new Matrix(value.M11, value.M12, value.M21, value.M22, value.M31, value.M32);
        }

        public void DrawLine(RawVector2 point0, RawVector2 point1, Brush brush, float strokeWidth = 1f, StrokeStyle strokeStyle = null)
        {
            using (var pen = CreatePen(brush, strokeWidth, strokeStyle))
            {
                _graphics.DrawLine(pen, point0.X, point0.Y, point1.X, point1.Y);
            }
        }

        public void DrawGeometry(Geometry geometry, Brush brush, float strokeWidth = 1f, StrokeStyle strokeStyle = null)
        {
            using (var pen = CreatePen(brush, strokeWidth, strokeStyle))
            {
                _graphics.DrawPath(pen, geometry.Outline);
            }
        }

        public void FillGeometry(Geometry geometry, Brush brush)
        {
            using (var gdiBrush = new System.Drawing.SolidBrush(brush.GdiColor))
            {
                _graphics.FillPath(gdiBrush, geometry.Fill);
            }
        }

        /// <summary>Draws the layout's text aligned in the box of its max size at origin.</summary>
        public void DrawTextLayout(RawVector2 origin, TextLayout textLayout, Brush defaultFillBrush, DrawTextOptions options)
        {
            var metrics = textLayout.Metrics;
            var x = origin.X + (textLayout.TextAlignment == TextAlignment.Center ? (textLayout.MaxWidth - metrics.Width) / 2 : 0);
            var y = origin.Y + (textLayout.ParagraphAlignment == ParagraphAlignment.Center ? (textLayout.MaxHeight - metrics.Height) / 2 : 0);
            using (var font = textLayout.CreateFont())
            using (var gdiBrush = new System.Drawing.SolidBrush(defaultFillBrush.GdiColor))
            {
                // Only the colour of the brush and the layout's one font are used, and options are
                // ignored; the text is not wrapped at MaxWidth, unlike DirectWrite, which wraps by
                // default.
                _graphics.DrawString(textLayout.Text, font, gdiBrush, x, y, StringFormat.GenericTypographic);
            }
        }

        /// <summary>
        /// Of a stroke style only its dash pattern is taken over; a null style gives a solid pen.
        /// </summary>
        private static Pen CreatePen(Brush brush, float strokeWidth, StrokeStyle strokeStyle)
        {
            var pen = new Pen(brush.GdiColor, strokeWidth);
            switch (strokeStyle?.DashStyle)
            {
                case DashStyle.Dash: pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash; break;
                case DashStyle.Dot: pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot; break;
                case DashStyle.DashDot: pen.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot; break;
            }
            return pen;
        }

        public void Dispose()
        {
        }
    }
}
