// Stands in for DevExpress.XtraBars.Ribbon.GalleryControlClient (DevExpress WinForms): the scrolling
// area of a GalleryControl. It draws each visible group's caption and its items (image, caption,
// checked state) and turns mouse clicks into item clicks.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Ribbon
{
    public class GalleryControlClient : ScrollableControl
    {
        private const int CaptionHeight = 22;
        private readonly List<KeyValuePair<Rectangle, GalleryItem>> _items = new List<KeyValuePair<Rectangle, GalleryItem>>();
        private readonly List<KeyValuePair<Rectangle, string>> _captions = new List<KeyValuePair<Rectangle, string>>();
        private readonly ToolTip _toolTip = new ToolTip();
        private GalleryControl _galleryControl;
        private GalleryItem _hot;

        public GalleryControlClient()
        {
            AutoScroll = true;
            Dock = DockStyle.Fill;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint
                     | ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);
            BackColor = SystemColors.Window;
        }

        public GalleryControl GalleryControl
        {
            get => _galleryControl;
            set
            {
                _galleryControl = value;
                UpdateLayout();
            }
        }

        private GalleryControlGallery Gallery => _galleryControl?.Gallery;

        /// <summary>Works out where each caption and item goes.</summary>
        internal void UpdateLayout()
        {
            _items.Clear();
            _captions.Clear();
            var gallery = Gallery;
            if (gallery == null)
            {
                return;
            }
            var distance = Math.Max(0, gallery.DistanceBetweenItems);
            var tile = GetTileSize(gallery);
            var width = Math.Max(tile.Width, ClientSize.Width - distance);
            var columns = Math.Max(1, width / (tile.Width + distance));
            if (gallery.ColumnCount > 0)
            {
                columns = Math.Min(columns, gallery.ColumnCount);
            }
            var y = 0;
            foreach (var group in gallery.Groups)
            {
                if (!group.Visible)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(group.Caption))
                {
                    _captions.Add(new KeyValuePair<Rectangle, string>(new Rectangle(0, y, ClientSize.Width, CaptionHeight), group.Caption));
                    y += CaptionHeight;
                }
                y += distance;
                for (var i = 0; i < group.Items.Count; i++)
                {
                    var column = i % columns;
                    if (i > 0 && column == 0)
                    {
                        y += tile.Height + distance;
                    }
                    var x = distance + column * (tile.Width + distance);
                    _items.Add(new KeyValuePair<Rectangle, GalleryItem>(new Rectangle(x, y, tile.Width, tile.Height), group.Items[i]));
                }
                if (group.Items.Count > 0)
                {
                    y += tile.Height + distance;
                }
            }
            AutoScrollMinSize = new Size(0, y);
            Invalidate();
        }

        private Size GetTileSize(GalleryControlGallery gallery)
        {
            var textHeight = gallery.ShowItemText ? Font.Height * 2 + 4 : 0;
            var width = gallery.ItemSize.Width > 0 ? gallery.ItemSize.Width : gallery.ImageSize.Width + 16;
            if (gallery.MaxItemWidth > 0)
            {
                width = Math.Min(width, gallery.MaxItemWidth);
            }
            var height = gallery.ItemSize.Height > 0
                ? gallery.ItemSize.Height
                : gallery.ImageSize.Height + 8 + gallery.ItemImagePadding.Top + gallery.ItemImagePadding.Bottom + textHeight;
            return new Size(Math.Max(16, width), Math.Max(16, height));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var gallery = Gallery;
            if (gallery == null)
            {
                return;
            }
            var g = e.Graphics;
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            using (var bold = new Font(Font, FontStyle.Bold))
            using (var back = new SolidBrush(SystemColors.ControlLight))
            {
                foreach (var caption in _captions)
                {
                    // Group captions are filled with a system colour and drawn in bold text in
                    // this stub, not painted by the current skin as in DevExpress.
                    g.FillRectangle(back, caption.Key);
                    TextRenderer.DrawText(g, caption.Value, bold, caption.Key, ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                }
            }
            foreach (var entry in _items)
            {
                DrawItem(g, gallery, entry.Key, entry.Value);
            }
        }

        private void DrawItem(Graphics g, GalleryControlGallery gallery, Rectangle bounds, GalleryItem item)
        {
            // Checked items get a fixed pink fill with a maroon border, and the hot item a light
            // fill, instead of the skin-painted states that DevExpress draws.
            if (item.Checked || item == _hot)
            {
                using (var back = new SolidBrush(item.Checked ? Color.FromArgb(255, 200, 160, 160) : SystemColors.ControlLight))
                {
                    g.FillRectangle(back, bounds);
                }
                g.DrawRectangle(item.Checked ? Pens.Maroon : SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            }
            var imageArea = new Rectangle(bounds.X + (bounds.Width - gallery.ImageSize.Width) / 2, bounds.Y + 4 + gallery.ItemImagePadding.Top,
                gallery.ImageSize.Width, gallery.ImageSize.Height);
            if (item.Image != null)
            {
                g.DrawImage(item.Image, Fit(item.Image.Size, imageArea));
            }
            if (gallery.ShowItemText && !string.IsNullOrEmpty(item.Caption))
            {
                var textTop = imageArea.Bottom + gallery.ItemImagePadding.Bottom + 2;
                TextRenderer.DrawText(g, item.Caption, Font, new Rectangle(bounds.X + 2, textTop, bounds.Width - 4, bounds.Bottom - textTop),
                    ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
            }
        }

        /// <summary>The largest rectangle of the image's shape that fits in the area, centred.</summary>
        private static Rectangle Fit(Size image, Rectangle area)
        {
            if (image.Width <= 0 || image.Height <= 0)
            {
                return area;
            }
            var scale = Math.Min((double)area.Width / image.Width, (double)area.Height / image.Height);
            var width = (int)(image.Width * scale);
            var height = (int)(image.Height * scale);
            return new Rectangle(area.X + (area.Width - width) / 2, area.Y + (area.Height - height) / 2, width, height);
        }

        private GalleryItem HitTest(Point location)
        {
            var point = new Point(location.X - AutoScrollPosition.X, location.Y - AutoScrollPosition.Y);
            foreach (var entry in _items)
            {
                if (entry.Key.Contains(point))
                {
                    return entry.Value;
                }
            }
            return null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var hot = HitTest(e.Location);
            if (hot == _hot)
            {
                return;
            }
            _hot = hot;
            _toolTip.SetToolTip(this, hot?.Hint ?? string.Empty);
            Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _hot = null;
            Invalidate();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            var item = HitTest(e.Location);
            if (item != null && e.Button == MouseButtons.Left)
            {
                Gallery.OnItemClicked(item);
            }
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var item = HitTest(e.Location);
            if (item != null && e.Button == MouseButtons.Left)
            {
                Gallery.OnItemDoubleClicked(item);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
