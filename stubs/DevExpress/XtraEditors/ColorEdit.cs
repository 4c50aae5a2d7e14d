// Stands in for DevExpress.XtraEditors.ColorEdit (DevExpress WinForms): a swatch of the colour that is
// the editor's value, with its RGB text; a click opens a colour dialog unless the drop-down is off.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ColorEdit : PopupBaseEdit
    {
        public ColorEdit()
        {
            InnerControl.Click += (s, e) => ShowPopup();
            EditValue = Color.Empty;
        }

        public new RepositoryItemColorEdit Properties => (RepositoryItemColorEdit)base.Properties;

        public Color Color
        {
            get => EditValue is Color color ? color : Color.Empty;
            set => EditValue = value;
        }

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemColorEdit();
        }

        internal override Control CreateInnerControl()
        {
            return new Label { BorderStyle = BorderStyle.FixedSingle, TextAlign = ContentAlignment.MiddleCenter };
        }

        internal override bool ShowsButton(EditorButton button)
        {
            return base.ShowsButton(button) && Properties.ShowDropDown != ShowDropDown.Never;
        }

        /// <summary>
        /// Unlike DevExpress, whose ColorEdit drops down a colour palette popup, this stub opens
        /// only a WinForms ColorDialog, and opens nothing when ShowColorDialog is false, the
        /// drop-down is set to Never, or the editor is read-only.
        /// </summary>
        public override void ShowPopup()
        {
            if (Properties.ShowDropDown == ShowDropDown.Never || !Properties.ShowColorDialog || Properties.ReadOnly)
            {
                return;
            }
            using (var dialog = new ColorDialog { Color = Color })
            {
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    SetValueFromUser(dialog.Color);
                    PushValue();
                }
            }
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            PushValue();
        }

        internal override void UpdateInnerControl()
        {
            var label = (Label)InnerControl;
            var color = Color;
            label.BackColor = color.IsEmpty ? SystemColors.Window : color;
            label.Text = color.IsEmpty ? string.Empty : $"{color.R}, {color.G}, {color.B}";
            if (Properties.Appearance.Options.UseForeColor)
            {
                label.ForeColor = Properties.Appearance.ForeColor;
            }
            switch (Properties.ColorAlignment)
            {
                case Utils.HorzAlignment.Near:
                    label.TextAlign = ContentAlignment.MiddleLeft;
                    break;
                case Utils.HorzAlignment.Far:
                    label.TextAlign = ContentAlignment.MiddleRight;
                    break;
                default:
                    label.TextAlign = ContentAlignment.MiddleCenter;
                    break;
            }
        }
    }
}
