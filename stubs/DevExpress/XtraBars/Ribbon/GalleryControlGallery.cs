// Stands in for DevExpress.XtraBars.Ribbon.GalleryControlGallery (DevExpress WinForms): the groups,
// items and settings of a GalleryControl. Clicking an item checks it (per ItemCheckMode) and raises
// ItemClick with the gallery as sender.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Ribbon.Gallery;

namespace DevExpress.XtraBars.Ribbon
{
    public class GalleryControlGallery
    {
        private readonly GalleryControl _control;

        internal GalleryControlGallery(GalleryControl control)
        {
            _control = control;
            Groups = new GalleryItemGroupCollection(this);
        }

        public event GalleryItemClickEventHandler ItemClick;

        public event GalleryItemClickEventHandler ItemDoubleClick;

        public GalleryItemGroupCollection Groups { get; }

        public object Tag { get; set; }

        public bool AllowFilter { get; set; } = true;

        /// <summary>
        /// AllowHoverImages and HoverImageSize are only stored in this stub, so no hover image ever
        /// appears, whereas DevExpress shows an enlarged image over the item under the mouse.
        /// </summary>
        public bool AllowHoverImages { get; set; }

        public bool AutoFitColumns { get; set; } = true;

        public int ColumnCount { get; set; }

        public int RowCount { get; set; }

        public int DistanceBetweenItems { get; set; } = 4;

        public Size HoverImageSize { get; set; }

        public Size ImageSize { get; set; } = new Size(32, 32);

        public Size ItemSize { get; set; }

        public int MaxItemWidth { get; set; }

        public bool ShowItemText { get; set; }

        public ItemCheckMode ItemCheckMode { get; set; } = ItemCheckMode.None;

        /// <summary>
        /// ItemImageLayout is only stored; the client always scales each image to fit its area
        /// while keeping its shape, whereas DevExpress lays out item images by this mode.
        /// </summary>
        public ImageLayoutMode ItemImageLayout { get; set; } = ImageLayoutMode.Default;

        public SkinPaddingEdges ItemImagePadding { get; set; } = new SkinPaddingEdges();

        public ShowScrollBar ShowScrollBar { get; set; } = ShowScrollBar.Auto;

        public List<GalleryItem> GetAllItems()
        {
            return Groups.SelectMany(g => g.Items).ToList();
        }

        public List<GalleryItem> GetCheckedItems()
        {
            return GetAllItems().Where(x => x.Checked).ToList();
        }

        internal void OnChanged()
        {
            _control.OnGalleryChanged();
        }

        /// <summary>A click on an item: check it as ItemCheckMode says, then raise ItemClick.</summary>
        internal void OnItemClicked(GalleryItem item)
        {
            switch (ItemCheckMode)
            {
                case ItemCheckMode.SingleCheck:
                    foreach (var other in GetAllItems())
                    {
                        other.Checked = other == item;
                    }
                    break;
                case ItemCheckMode.SingleCheckInGroup:
                    foreach (var other in item.Group.Items)
                    {
                        other.Checked = other == item;
                    }
                    break;
            }
            ItemClick?.Invoke(this, new GalleryItemClickEventArgs(item));
        }

        internal void OnItemDoubleClicked(GalleryItem item)
        {
            ItemDoubleClick?.Invoke(this, new GalleryItemClickEventArgs(item));
        }
    }
}
