// Stands in for DevExpress.XtraEditors.LookUpEdit (DevExpress WinForms): a drop-down list over the
// rows of Properties.DataSource; it shows each row's DisplayMember and its value is the selected
// row's ValueMember.
using System;
using System.Collections;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class LookUpEdit : PopupBaseEdit
    {
        private object _boundSource;

        public LookUpEdit()
        {
            var combo = (ComboBox)InnerControl;
            combo.SelectedIndexChanged += (s, e) =>
            {
                if (!Pushing)
                {
                    SetValueFromUser(GetMember(combo.SelectedItem, Properties.ValueMember));
                }
            };
        }

        public new RepositoryItemLookUpEdit Properties => (RepositoryItemLookUpEdit)base.Properties;

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemLookUpEdit();
        }

        internal override Control CreateInnerControl()
        {
            return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        }

        internal override bool ShowsButton(EditorButton button)
        {
            return base.ShowsButton(button) && button.Kind != ButtonPredefines.Combo;
        }

        public override void ShowPopup()
        {
            ((ComboBox)InnerControl).DroppedDown = true;
        }

        public override void ClosePopup()
        {
            ((ComboBox)InnerControl).DroppedDown = false;
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            var combo = (ComboBox)InnerControl;
            // ReadOnly disables the list here, which greys it out; a read-only DevExpress editor
            // keeps its look and only blocks changes.
            combo.Enabled = !Properties.ReadOnly;
            // Only the DisplayMember of each row is listed; the DevExpress popup shows rows as
            // columns.
            combo.DisplayMember = Properties.DisplayMember;
            if (Properties.PopupFormMinSize.Width > 0)
            {
                combo.DropDownWidth = Math.Max(combo.Width, Properties.PopupFormMinSize.Width);
            }
            if (!ReferenceEquals(_boundSource, Properties.DataSource) || combo.Items.Count == 0)
            {
                _boundSource = Properties.DataSource;
                RunPushing(() =>
                {
                    combo.Items.Clear();
                    if (_boundSource is IEnumerable rows)
                    {
                        foreach (var row in rows)
                        {
                            combo.Items.Add(row);
                        }
                    }
                    UpdateInnerControl();
                });
            }
        }

        internal override void UpdateInnerControl()
        {
            var combo = (ComboBox)InnerControl;
            var value = EditValue;
            for (var i = 0; i < combo.Items.Count; i++)
            {
                var rowValue = GetMember(combo.Items[i], Properties.ValueMember);
                // A stored value may come back as another type (a long for an int); compare as text.
                if (Equals(rowValue, value) || (rowValue != null && value != null && rowValue.ToString() == value.ToString()))
                {
                    combo.SelectedIndex = i;
                    return;
                }
            }
            combo.SelectedIndex = -1;
        }

        private static object GetMember(object row, string member)
        {
            if (row == null || string.IsNullOrEmpty(member))
            {
                return row;
            }
            var property = row.GetType().GetProperty(member);
            if (property != null)
            {
                return property.GetValue(row, null);
            }
            var field = row.GetType().GetField(member);
            return field != null ? field.GetValue(row) : row;
        }
    }
}
