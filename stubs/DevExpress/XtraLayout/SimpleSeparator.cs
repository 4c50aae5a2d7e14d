// Stands in for DevExpress.XtraLayout.SimpleSeparator (DevExpress WinForms): a thin line between
// layout items.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraLayout
{
    public class SimpleSeparator : BaseLayoutItem
    {
        private Label _line;

        public SimpleSeparator()
        {
            TextVisible = false;
        }

        internal override int MeasureHeight(LayoutControl owner, int width)
        {
            return 6;
        }

        internal override void Arrange(LayoutControl owner, Rectangle bounds)
        {
            if (_line == null)
            {
                // DevExpress draws the separator on the layout control; this stub centres a
                // 2-pixel Fixed3D Label in the item's bounds.
                _line = new Label { AutoSize = false, BorderStyle = BorderStyle.Fixed3D };
                owner.Controls.Add(_line);
            }
            _line.Bounds = new Rectangle(bounds.X + 2, bounds.Y + bounds.Height / 2 - 1, System.Math.Max(0, bounds.Width - 4), 2);
            _line.Visible = true;
        }

        internal override void Hide(LayoutControl owner)
        {
            if (_line != null)
            {
                _line.Visible = false;
            }
        }

        internal override void Detach(LayoutControl owner)
        {
            if (_line != null)
            {
                owner.Controls.Remove(_line);
                _line.Dispose();
                _line = null;
            }
        }
    }
}
