using System;
using System.Drawing;
using System.Windows.Forms;

namespace SysaLix.AppUtils
{
    public static class WinFormUtil
    {
        /// <summary>
        /// Called from a MouseDown handler with the form's handle: while the left button stays down,
        /// the form follows the cursor, so a borderless form can be dragged by any of its controls.
        /// </summary>
        public static readonly Action<IntPtr, MouseEventArgs> DragMoveEventHandler = DragMove;

        private static void DragMove(IntPtr handle, MouseEventArgs args)
        {
            Form form = Control.FromHandle(handle) as Form;
            if (args.Button != MouseButtons.Left || form == null)
            {
                return;
            }

            Point startCursor = Cursor.Position;
            Point startLocation = form.Location;
            // The control under the cursor keeps the mouse capture, so the form polls the cursor
            // until the button is released instead of listening to that control's MouseMove.
            Timer timer = new Timer { Interval = 15 };
            timer.Tick += (sender, e) =>
            {
                if ((Control.MouseButtons & MouseButtons.Left) == 0 || form.IsDisposed)
                {
                    timer.Dispose();
                    return;
                }
                Point cursor = Cursor.Position;
                form.Location = new Point(startLocation.X + cursor.X - startCursor.X, startLocation.Y + cursor.Y - startCursor.Y);
            };
            timer.Start();
        }
    }
}
