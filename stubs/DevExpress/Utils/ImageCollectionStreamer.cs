// Stands in for DevExpress.Utils.ImageCollectionStreamer (DevExpress WinForms): the images of an
// ImageCollection as a designer keeps them in resources.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Utils
{
    [Serializable]
    public class ImageCollectionStreamer
    {
        public ImageCollectionStreamer(IEnumerable<Image> images)
        {
            Images = new List<Image>(images);
        }

        public List<Image> Images { get; }
    }
}
