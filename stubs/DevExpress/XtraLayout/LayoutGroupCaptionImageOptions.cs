// Stands in for the CaptionImageOptions of DevExpress.XtraLayout.LayoutControlGroup (DevExpress
// WinForms): the image drawn before the group caption.
using System.Drawing;

namespace DevExpress.XtraLayout
{
    public class LayoutGroupCaptionImageOptions
    {
        private readonly BaseLayoutItem _owner;
        private Image _image;

        internal LayoutGroupCaptionImageOptions(BaseLayoutItem owner)
        {
            _owner = owner;
        }

        public Image Image
        {
            get => _image;
            set
            {
                _image = value;
                _owner.OnItemChanged();
            }
        }
    }
}
