// Stands in for the CaptionImageOptions of DevExpress.XtraEditors.GroupControl (DevExpress
// WinForms): the image drawn before the caption, and its padding.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class GroupControlCaptionImageOptions
    {
        private Image _image;
        private Padding _padding;

        internal event EventHandler Changed;

        public Image Image
        {
            get => _image;
            set { _image = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public Padding Padding
        {
            get => _padding;
            set { _padding = value; Changed?.Invoke(this, EventArgs.Empty); }
        }
    }
}
