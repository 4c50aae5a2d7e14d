/*
 * Holds a line segment in real coordinates, draws it as an open path and lets each endpoint be
 * dragged through its own handle. Moving the whole object shifts both endpoints. Hit testing uses
 * the axis-aligned box around the two points.
 */
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.Elements;
using SharpDX.Direct2D1;
using System.Drawing;

namespace SysaLix.EVSLib.Canvas
{
    public class LineObject : RoiObject
    {
        public LineObject()
        {
            // A handle is placed at its endpoint times the view scale. Dragging snapshots the
            // point at the start and adds the total offset divided by the scale, so at scale 2 an
            // offset of (10, 4) moves the point by (5, 2) from where the drag began.
            InternalTools.Add(new PointHandle(this)
            {
                PointFunc = tool => Point1.ScalePoint(ViewPort.Scale),
                OffsetAction = tool => Point1 = _lastPoint1.OffsetPoint(tool.Offset.ScalePoint(1 / ViewPort.Scale)),
                StartAction = tool => _lastPoint1 = Point1
            });

            InternalTools.Add(new PointHandle(this)
            {
                PointFunc = tool => Point2.ScalePoint(ViewPort.Scale),
                OffsetAction = tool => Point2 = _lastPoint2.OffsetPoint(tool.Offset.ScalePoint(1 / ViewPort.Scale)),
                StartAction = tool => _lastPoint2 = Point2
            });
        }

        public virtual PointF Point1 { get; set; }

        public virtual PointF Point2 { get; set; }

        private PointF _lastPoint1;
        private PointF _lastPoint2;

        protected override SharpDX.Direct2D1.Geometry CreateGeometry(Factory factory, IViewPort viewPort)
        {
            return factory.CreatePathGeometry().OpenAction(sink =>
            {
                sink.BeginFigure(Point1.ScalePoint(viewPort.Scale).ToD2DPointF(), FigureBegin.Hollow);
                sink.AddLine(Point2.ScalePoint(viewPort.Scale).ToD2DPointF());
                sink.EndFigure(FigureEnd.Open);
            });
        }

        public override PointF Location
        {
            // The getter always reports the origin, so an assigned value acts as a displacement:
            // assigning (3, 1) shifts each endpoint by (3, 1).
            get => PointF.Empty;
            set
            {
                Point1 = Point1.OffsetPoint(value);
                Point2 = Point2.OffsetPoint(value);
            }
        }

        public override RectangleF GetBounds()
        {
            var left = Point1.X;
            var top = Point1.Y;
            var right = Point2.X;
            var bottom = Point2.Y;

            // Per-axis min and max normalise the box: Point1 (10, 50) and Point2 (30, 20) give
            // left 10, top 20, right 30, bottom 50.
            return RectangleF.FromLTRB(left < right ? left : right, top < bottom ? top : bottom,
                left > right ? left : right, top > bottom ? top : bottom);

        }

        public override bool IsInRange(Point point, Method method)
        {
            // The requested method is ignored, and the minimum bounding check is always used.
            return base.IsInRange(point, Method.MinimumBounding);
        }
    }
}
