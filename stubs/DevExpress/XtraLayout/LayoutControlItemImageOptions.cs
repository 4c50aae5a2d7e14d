// Stands in for the ImageOptions of DevExpress.XtraLayout.LayoutControlItem (DevExpress WinForms):
// the caption image, by index into the layout control's Images.
namespace DevExpress.XtraLayout
{
    public class LayoutControlItemImageOptions
    {
        private readonly BaseLayoutItem _owner;
        private int _imageIndex = -1;

        internal LayoutControlItemImageOptions(BaseLayoutItem owner)
        {
            _owner = owner;
        }

        public int ImageIndex
        {
            get => _imageIndex;
            set
            {
                _imageIndex = value;
                _owner.OnItemChanged();
            }
        }
    }
}
