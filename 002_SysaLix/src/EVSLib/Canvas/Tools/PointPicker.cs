/*
 * Tool that reports one canvas point per mouse press through PointPicked. The point is in real
 * coordinates unless ToRealPoint is false. The tool raises Canceled on Escape and shows a cross
 * cursor.
 */
using SysaLix.EasyCanvas;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SysaLix.EVSLib.Canvas.Tools
{
    public class PointPicker : ToolBase
    {
        public override string Name { get; } = "PointPicker";

        public bool ToRealPoint { get; set; } = true;

        public PointPicker()
        {
            base.Cursor = Cursors.Cross;
        }

        public override bool KeyDown(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                OnCanceled();
            }

            // Returns true for every key, not just for Escape.
            return true;
        }

        public override bool MouseWheel(CanvasMouseEventArgs e)
        {
            // Wheel, move, button-up and key-up events all return false.
            return false;
        }

        public override bool MouseMove(CanvasMouseEventArgs e)
        {
            return false;
        }

        public override bool MouseUp(CanvasMouseEventArgs e)
        {
            return false;
        }

        public override bool KeyUp(KeyEventArgs e)
        {
            return false;
        }

        public override bool MouseDown(CanvasMouseEventArgs e)
        {
            // With ToRealPoint on, the view port converts the press location to real coordinates;
            // otherwise the location is reported as received.
            var point = ToRealPoint ? Canvas.ViewPort.ToRealPoint(e.Location) : e.Location;

            OnPointPicked(point);

            return true;
        }

        public event EventHandler<EventArgs<PointF>> PointPicked;
        public event EventHandler Canceled;

        protected virtual void OnPointPicked(PointF point)
        {
            PointPicked?.Invoke(this, new EventArgs<PointF>(point));
        }

        protected virtual void OnCanceled()
        {
            Canceled?.Invoke(this, EventArgs.Empty);
        }
    }
}
