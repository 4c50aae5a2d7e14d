using System.Drawing;
using SharpDX.Direct2D1;
using SysaLix.EasyCanvas.Style;
using StrokeStyle = SharpDX.Direct2D1.StrokeStyle;

namespace SysaLix.EasyCanvas
{
    /// <summary>What one paint of the canvas draws with; points are drawn in image coordinates × scale.</summary>
    public class PaintContext
    {
        public PaintContext(RenderTarget renderTarget, IViewPort viewPort)
        {
            RenderTarget = renderTarget;
            Factory = renderTarget.Factory;
            ViewPort = viewPort;
        }

        public RenderTarget RenderTarget { get; }

        public Factory Factory { get; }

        public IViewPort ViewPort { get; }

        /// <summary>Draws the outline of a geometry with the stroke of a style.</summary>
        public void Draw(SharpDX.Direct2D1.Geometry geometry, GeometryStyle style)
        {
            using (var brush = RenderTarget.CreateSolidColorBrush(style.Stroke.Color.ToD2DColor()))
            using (var strokeStyle = CreateStrokeStyle(style))
            {
                RenderTarget.DrawGeometry(geometry, brush, style.Stroke.StrokeWidth, strokeStyle);
            }
        }

        /// <summary>Draws a line between two image points.</summary>
        public void DrawLine(PointF start, PointF end, GeometryStyle style)
        {
            using (var brush = RenderTarget.CreateSolidColorBrush(style.Stroke.Color.ToD2DColor()))
            using (var strokeStyle = CreateStrokeStyle(style))
            {
                RenderTarget.DrawLine(start.ScalePoint(ViewPort.Scale).ToD2DPointF(), end.ScalePoint(ViewPort.Scale).ToD2DPointF(),
                    brush, style.Stroke.StrokeWidth, strokeStyle);
            }
        }

        /// <summary>Fills a geometry with the stroke colour of a style.</summary>
        public void Fill(SharpDX.Direct2D1.Geometry geometry, GeometryStyle style)
        {
            using (var brush = RenderTarget.CreateSolidColorBrush(style.Stroke.Color.ToD2DColor()))
            {
                RenderTarget.FillGeometry(geometry, brush);
            }
        }

        private StrokeStyle CreateStrokeStyle(GeometryStyle style)
        {
            return new StrokeStyle(Factory, new StrokeStyleProperties { DashStyle = (DashStyle)style.Stroke.LineStyle });
        }
    }
}
