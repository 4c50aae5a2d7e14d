/*
 * Creates a straight-line region from two clicks. The first click fixes the start point, after
 * which the end point follows the pointer preview, and the second click fixes the end point. Both
 * points are converted from view to real coordinates before they are stored, and a LineObject is
 * built from them.
 */
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.CreationTools;
using SysaLix.EasyCanvas.Objects;
using SysaLix.EasyCanvas.Shapes;
using SysaLix.EasyCanvas.Style;

namespace SysaLix.EVSLib.Canvas
{
    public class LineCreator : MultiClick
    {
        protected override void OnStepChanged(int step)
        {
            if (step == 1)
            {
                LineShape.StartPoint = Canvas.ViewPort.ToRealPoint(ClickPoints[0]);
            }

            if (step == 2)
            {
                LineShape.EndPoint = Canvas.ViewPort.ToRealPoint(ClickPoints[1]);
            }
        }

        protected override void PaintGeometry(PaintContext PaintContext)
        {
            // Nothing is drawn until the first click has set the start point.
            if (Step < 1)
            {
                return;
            }

            LineShape.Paint(PaintContext);
        }

        protected override void OnUpdate(IViewPort viewPort)
        {
            LineShape.EndPoint = Canvas.ViewPort.ToRealPoint(PreviewPoint);
        }

        protected override RoiObject CreateRoiObject()
        {
            return new LineObject
            {
                Point1 = LineShape.StartPoint,
                Point2 = LineShape.EndPoint,
            };
        }

        public override string Name { get; } = "LineCreator";
        public override int TotalStep { get; } = 2;

        private LineShape LineShape { get; } = new LineShape { Style = new GeometryStyle() };
    }
}
