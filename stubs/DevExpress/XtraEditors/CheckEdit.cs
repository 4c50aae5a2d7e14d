// Stands in for DevExpress.XtraEditors.CheckEdit (DevExpress WinForms): a WinForms CheckBox whose
// checked state (a bool) is the editor's value; its text is Properties.Caption.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class CheckEdit : BaseEdit
    {
        public CheckEdit()
        {
            var box = (CheckBox)InnerControl;
            box.CheckedChanged += (s, e) =>
            {
                if (Properties.ReadOnly && !Pushing)
                {
                    PushValue();
                    return;
                }
                SetValueFromUser(box.Checked);
            };
            EditValue = false;
        }

        public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;

        public bool Checked
        {
            get => EditValue is bool value && value;
            set => EditValue = value;
        }

        public override string Text
        {
            get => Properties.Caption;
            set => Properties.Caption = value;
        }

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemCheckEdit();
        }

        internal override Control CreateInnerControl()
        {
            return new CheckBox();
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            InnerControl.Text = Properties.Caption;
        }

        internal override void UpdateInnerControl()
        {
            ((CheckBox)InnerControl).Checked = EditValue != null && !(EditValue is DBNull) && Convert.ToBoolean(EditValue);
        }
    }
}
