// Stands in for DevExpress.XtraEditors.Controls.EditorButtonImageOptions (DevExpress WinForms): the
// image of an editor button.
using System;
using System.Drawing;

namespace DevExpress.XtraEditors.Controls
{
    public class EditorButtonImageOptions
    {
        private Image _image;

        internal event EventHandler Changed;

        public Image Image
        {
            get => _image;
            set { _image = value; Changed?.Invoke(this, EventArgs.Empty); }
        }
    }
}
