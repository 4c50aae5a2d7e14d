// Stands in for DevExpress.XtraEditors.ComboBoxEdit (DevExpress WinForms): a WinForms ComboBox whose
// selected item is the editor's value.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ComboBoxEdit : PopupBaseEdit
    {
        public ComboBoxEdit()
        {
            var combo = (ComboBox)InnerControl;
            // Items are drawn here so that their height follows the text (CJK glyphs are taller).
            combo.DrawMode = DrawMode.OwnerDrawFixed;
            combo.DrawItem += (s, e) =>
            {
                e.DrawBackground();
                if (e.Index >= 0 && e.Index < combo.Items.Count)
                {
                    DrawItem(e, combo.Items[e.Index]);
                }
                e.DrawFocusRectangle();
            };
            combo.SelectedIndexChanged += (s, e) =>
            {
                if (!Pushing)
                {
                    SetValueFromUser(GetValue(combo.SelectedItem));
                }
                OnSelectedIndexChanged(EventArgs.Empty);
            };
            combo.TextChanged += (s, e) =>
            {
                if (!Pushing && combo.DropDownStyle == ComboBoxStyle.DropDown && combo.SelectedIndex < 0)
                {
                    SetValueFromUser(combo.Text);
                }
            };
        }

        public event EventHandler SelectedIndexChanged;

        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;

        public int SelectedIndex
        {
            get => ((ComboBox)InnerControl).SelectedIndex;
            set => ((ComboBox)InnerControl).SelectedIndex = value;
        }

        public object SelectedItem
        {
            get => ((ComboBox)InnerControl).SelectedItem;
            set => ((ComboBox)InnerControl).SelectedItem = value;
        }

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemComboBox();
        }

        internal override Control CreateInnerControl()
        {
            return new ComboBox();
        }

        internal override bool ShowsButton(EditorButton button)
        {
            // The ComboBox draws its own drop-down arrow.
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
            combo.DropDownStyle = Properties.TextEditStyle == TextEditStyles.DisableTextEditor
                ? ComboBoxStyle.DropDownList
                : ComboBoxStyle.DropDown;
            combo.MaxDropDownItems = Math.Max(1, Math.Min(100, Properties.DropDownRows));
            combo.ItemHeight = Math.Max(combo.ItemHeight, combo.Font.Height + 8);
            // A read-only editor is disabled here, so it greys out and takes no focus, whereas a
            // read-only DevExpress editor stays enabled and only refuses edits.
            combo.Enabled = !Properties.ReadOnly;
            var changed = combo.Items.Count != Properties.Items.Count;
            for (var i = 0; !changed && i < combo.Items.Count; i++)
            {
                changed = !ReferenceEquals(combo.Items[i], Properties.Items[i]);
            }
            if (changed)
            {
                PushItems(combo);
            }
        }

        private void PushItems(ComboBox combo)
        {
            RunPushing(() =>
            {
                combo.BeginUpdate();
                try
                {
                    combo.Items.Clear();
                    foreach (var item in Properties.Items)
                    {
                        combo.Items.Add(item);
                    }
                }
                finally
                {
                    combo.EndUpdate();
                }
                UpdateInnerControl();
            });
        }

        internal virtual void DrawItem(DrawItemEventArgs e, object item)
        {
            TextRenderer.DrawText(e.Graphics, item?.ToString() ?? string.Empty, e.Font, e.Bounds, e.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }

        /// <summary>The value an item stands for.</summary>
        internal virtual object GetValue(object item)
        {
            return item;
        }

        internal override void UpdateInnerControl()
        {
            var combo = (ComboBox)InnerControl;
            var value = EditValue;
            for (var i = 0; i < combo.Items.Count; i++)
            {
                if (Equals(GetValue(combo.Items[i]), value))
                {
                    combo.SelectedIndex = i;
                    return;
                }
            }
            combo.SelectedIndex = -1;
            if (combo.DropDownStyle == ComboBoxStyle.DropDown)
            {
                combo.Text = value?.ToString() ?? string.Empty;
            }
        }

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            SelectedIndexChanged?.Invoke(this, e);
        }
    }
}
