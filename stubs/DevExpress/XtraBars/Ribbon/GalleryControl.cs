// Stands in for DevExpress.XtraBars.Ribbon.GalleryControl (DevExpress WinForms): a control that shows
// the groups and items of its Gallery; the items are drawn by its GalleryControlClient.
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Ribbon
{
    public class GalleryControl : Control, ISupportInitialize
    {
        public GalleryControl()
        {
            Gallery = new GalleryControlGallery(this);
        }

        public GalleryControlGallery Gallery { get; }

        public int DesignGalleryGroupIndex { get; set; }

        public int DesignGalleryItemIndex { get; set; }

        /// <summary>The client that draws the items; one is made if the designer added none.</summary>
        internal GalleryControlClient Client
        {
            get
            {
                var client = Controls.OfType<GalleryControlClient>().FirstOrDefault();
                if (client == null)
                {
                    client = new GalleryControlClient { GalleryControl = this };
                    Controls.Add(client);
                }
                return client;
            }
        }

        public override void Refresh()
        {
            Client.UpdateLayout();
            base.Refresh();
        }

        internal void OnGalleryChanged()
        {
            Client.UpdateLayout();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            Client.UpdateLayout();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
