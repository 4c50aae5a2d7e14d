/*
 * Lets the user drag out an upright rectangle. MouseDown records the start point in view
 * coordinates and shows a preview. MouseMove stretches the preview to the mouse and repaints the
 * canvas. MouseUp hides the preview and passes the canvas a RectObject built from the drag. The
 * preview's Visible flag also marks a drag in progress, so moves and releases without a press are
 * ignored. Points stay in view coordinates until they are used.
 */
using System;
using System.Drawing;
using SysaLix.EasyCanvas.Objects;
using SysaLix.EasyCanvas.Shapes;

namespace SysaLix.EasyCanvas.CreationTools
{
    /// <summary>Creates an upright rectangle by dragging from one corner to the other.</summary>
    public class RectObjectCreator : ToolBase, IPaint
    {
        /// <summary>
        /// Visible is the drag flag: while it is false, MouseMove and MouseUp return false.
        /// </summary>
        private readonly RectShape _preview = new RectShape { Visible = false };
        private PointF _start;
        private PointF _end;

        public override string Name { get; } = "RectObjectCreator";

        /// <summary>The dragged rectangle in image coordinates: its size, centre and angle.</summary>
        protected (float Width, float Height, PointF Location, float Angle) GetParam()
        {
            var start = Canvas.ViewPort.ToRealPoint(_start);
            var end = Canvas.ViewPort.ToRealPoint(_end);
            // Width and height are absolute, so a drag up or left still gives a positive size
            // centred between the corners; e.g. start (10,10), end (4,30) gives 6 × 20 centred at
            // (7,20).
            return (Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y), GeometryHelper.GetCenter(start, end), 0f);
        }

        protected virtual RoiObject CreateRoiObject()
        {
            var rect = GetParam();
            return new RectObject { Width = rect.Width, Height = rect.Height, Location = rect.Location, Angle = rect.Angle };
        }

        public override bool MouseDown(CanvasMouseEventArgs e)
        {
            _start = _end = e.Location;
            _preview.Visible = true;
            return true;
        }

        public override bool MouseMove(CanvasMouseEventArgs e)
        {
            if (!_preview.Visible)
            {
                return false;
            }

            _end = e.Location;
            _preview.Location = Canvas.ViewPort.ToRealPoint(_start);
            var end = Canvas.ViewPort.ToRealPoint(_end);
            // The preview keeps the signed extent from the start corner, so a drag up or left
            // gives it a negative width or height, unlike GetParam.
            _preview.Width = end.X - _preview.Location.X;
            _preview.Height = end.Y - _preview.Location.Y;
            Canvas.Invalidate();
            return true;
        }

        public override bool MouseUp(CanvasMouseEventArgs e)
        {
            if (!_preview.Visible)
            {
                return false;
            }

            _end = e.Location;
            _preview.Visible = false;
            // _end is set first, so the created object ends at the release point.
            Canvas.AddCreatedObject(CreateRoiObject());
            return true;
        }

        public void Paint(PaintContext e)
        {
            _preview.Paint(e);
        }
    }
}
