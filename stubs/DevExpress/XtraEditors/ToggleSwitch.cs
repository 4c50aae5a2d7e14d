// Stands in for DevExpress.XtraEditors.ToggleSwitch (DevExpress WinForms): an on/off button (a
// WinForms CheckBox drawn as a button) showing OnText or OffText; the value is a bool.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// Unlike the DevExpress control, which is drawn as a sliding switch, this stub draws a toggle
    /// button.
    /// </summary>
    public class ToggleSwitch : BaseEdit
    {
        public ToggleSwitch()
        {
            var box = (CheckBox)InnerControl;
            box.CheckedChanged += (s, e) =>
            {
                // When read-only, this stub reverts a click by pushing the stored value back into
                // the box, whereas DevExpress ignores the click.
                if (Properties.ReadOnly && !Pushing)
                {
                    PushValue();
                    return;
                }
                SetValueFromUser(box.Checked);
                ShowText();
            };
            EditValue = false;
        }

        public new RepositoryItemToggleSwitch Properties => (RepositoryItemToggleSwitch)base.Properties;

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemToggleSwitch();
        }

        internal override Control CreateInnerControl()
        {
            return new CheckBox { Appearance = Appearance.Button, TextAlign = ContentAlignment.MiddleCenter, FlatStyle = FlatStyle.Flat };
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            ShowText();
        }

        internal override void UpdateInnerControl()
        {
            bool on;
            try
            {
                on = EditValue != null && !(EditValue is DBNull) && !(EditValue is string text && text.Length == 0) && Convert.ToBoolean(EditValue);
            }
            catch (FormatException)
            {
                on = false;
            }
            ((CheckBox)InnerControl).Checked = on;
            ShowText();
        }

        private void ShowText()
        {
            var box = (CheckBox)InnerControl;
            box.Text = box.Checked ? Properties.OnText : Properties.OffText;
        }
    }
}
