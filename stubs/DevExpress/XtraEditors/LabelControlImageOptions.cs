// Stands in for the ImageOptions of DevExpress.XtraEditors.LabelControl (DevExpress WinForms): an
// image taken by index from an image list.
using System;

namespace DevExpress.XtraEditors
{
    public class LabelControlImageOptions
    {
        private int _imageIndex = -1;
        private object _imageList;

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
    }
}
