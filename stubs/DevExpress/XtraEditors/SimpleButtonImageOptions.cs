// Stands in for the ImageOptions of DevExpress.XtraEditors.SimpleButton (DevExpress WinForms): an
// image taken by index from an image list, and where it sits.
using System;

namespace DevExpress.XtraEditors
{
    public class SimpleButtonImageOptions
    {
        private int _imageIndex = -1;
        private object _imageList;
        private ImageLocation _location = ImageLocation.Default;

        internal event EventHandler Changed;

        public int ImageIndex
        {
            get => _imageIndex;
            set { _imageIndex = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>An ImageCollection or a WinForms ImageList.</summary>
        public object ImageList
        {
            get => _imageList;
            set { _imageList = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public ImageLocation Location
        {
            get => _location;
            set { _location = value; Changed?.Invoke(this, EventArgs.Empty); }
        }
    }
}
