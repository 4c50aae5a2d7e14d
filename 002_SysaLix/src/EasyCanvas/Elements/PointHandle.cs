using System;
using System.Drawing;

namespace SysaLix.EasyCanvas.Elements
{
    /// <summary>
    /// A drag handle of an object. PointFunc gives where it is drawn (image coordinates × scale);
    /// while it is dragged Offset is the mouse's move in view pixels since StartAction.
    /// </summary>
    public class PointHandle
    {
        public PointHandle(RoiObject owner)
        {
            Owner = owner;
        }

        public RoiObject Owner { get; }

        public Func<PointHandle, PointF> PointFunc { get; set; }

        public Action<PointHandle> StartAction { get; set; }

        public Action<PointHandle> OffsetAction { get; set; }

        public Action<PointHandle> EndAction { get; set; }

        public PointF Offset { get; internal set; }

        public bool Visible { get; set; } = true;
    }
}
