// Stands in for DevExpress.XtraEditors.MemoEdit (DevExpress WinForms): a multi-line WinForms TextBox.
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            InnerControl.MouseWheel += (s, e) =>
            {
                if (!Properties.AllowMouseWheel && e is HandledMouseEventArgs handled)
                {
                    handled.Handled = true;
                }
            };
        }

        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;

        /// <summary>A rendering switch of the original; the text box here always draws the same way.</summary>
        public bool UseOptimizedRendering { get; set; }

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemMemoEdit();
        }

        internal override Control CreateInnerControl()
        {
            return new TextBox { Multiline = true, WordWrap = true, BorderStyle = BorderStyle.FixedSingle };
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            ((TextBox)InnerControl).ScrollBars = Properties.ScrollBars;
        }
    }
}
