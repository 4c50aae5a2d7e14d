// Stands in for DevExpress.XtraBars.Ribbon.GalleryItemClickEventArgs and GalleryItemClickEventHandler
// (DevExpress WinForms): the gallery item that was clicked.
using System;

namespace DevExpress.XtraBars.Ribbon
{
    public delegate void GalleryItemClickEventHandler(object sender, GalleryItemClickEventArgs e);

    public class GalleryItemClickEventArgs : EventArgs
    {
        public GalleryItemClickEventArgs(GalleryItem item)
        {
            Item = item;
        }

        public GalleryItem Item { get; }
    }
}
