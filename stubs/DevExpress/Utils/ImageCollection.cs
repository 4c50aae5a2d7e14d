// Stands in for DevExpress.Utils.ImageCollection (DevExpress WinForms): a component that holds a
// list of images, each with an optional key, for buttons, list boxes and combo boxes.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public class ImageCollection : Component, ISupportInitialize
    {
        private ImageCollectionStreamer _imageStream;

        public ImageCollection()
        {
            Images = new ImageCollectionImages();
        }

        public ImageCollection(IContainer container) : this()
        {
            container?.Add(this);
        }

        public Size ImageSize { get; set; } = new Size(16, 16);

        public ImageCollectionImages Images { get; }

        /// <summary>The serialized images a designer stores in the form's resources.</summary>
        public ImageCollectionStreamer ImageStream
        {
            get => _imageStream;
            set
            {
                _imageStream = value;
                if (value == null)
                {
                    return;
                }
                Images.Clear();
                foreach (var image in value.Images)
                {
                    Images.Add(image);
                }
            }
        }

        /// <summary>
        /// The image at an index of an ImageCollection or of a WinForms ImageList, or null.
        /// </summary>
        internal static Image GetImage(object images, int index)
        {
            if (index < 0)
            {
                return null;
            }
            if (images is ImageCollection collection)
            {
                return index < collection.Images.Count ? collection.Images[index] : null;
            }
            if (images is ImageList imageList)
            {
                return index < imageList.Images.Count ? imageList.Images[index] : null;
            }
            return null;
        }

        /// <summary>The image size of an ImageCollection or ImageList, or Size.Empty.</summary>
        internal static Size GetImageSize(object images)
        {
            if (images is ImageCollection collection)
            {
                return collection.ImageSize;
            }
            if (images is ImageList imageList)
            {
                return imageList.ImageSize;
            }
            return Size.Empty;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
