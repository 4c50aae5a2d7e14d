// Stands in for DevExpress.XtraLayout.SimpleLabelItem (DevExpress WinForms): a line of text in a
// layout.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraLayout
{
    public class SimpleLabelItem : BaseLayoutItem
    {
        private Label _label;

        internal override int MeasureHeight(LayoutControl owner, int width)
        {
            var natural = Size.Height > 0 ? Size.Height : Math.Max(TextSize.Height, 16) + VerticalExtras + 4;
            return ConstrainHeight(natural);
        }

        internal override void Arrange(LayoutControl owner, Rectangle bounds)
        {
            if (_label == null)
            {
                // DevExpress paints a label item's text on the layout control itself; this stub
                // adds a WinForms Label to owner.Controls and reuses it on later arranges.
                _label = new Label { AutoSize = false, AutoEllipsis = true };
                owner.Controls.Add(_label);
            }
            _label.Text = Text;
            _label.TextAlign = AppearanceItemCaption.GetTextAlignment(ContentAlignment.MiddleLeft);
            AppearanceItemCaption.ApplyTo(_label);
            _label.Bounds = GetContentBounds(bounds);
            _label.Visible = true;
        }

        internal override void Hide(LayoutControl owner)
        {
            if (_label != null)
            {
                _label.Visible = false;
            }
        }

        internal override void Detach(LayoutControl owner)
        {
            if (_label != null)
            {
                owner.Controls.Remove(_label);
                _label.Dispose();
                _label = null;
            }
        }
    }
}
