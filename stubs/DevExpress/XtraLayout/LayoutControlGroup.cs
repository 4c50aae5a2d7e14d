// Stands in for DevExpress.XtraLayout.LayoutControlGroup (DevExpress WinForms): a group of layout
// items under a caption bar that can collapse; its items are laid out in rows.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraLayout.Utils;
using Padding = DevExpress.XtraLayout.Utils.Padding;

namespace DevExpress.XtraLayout
{
    /// <summary>
    /// Holds child items and lays them out in rows: the shown items are grouped by Location.Y and
    /// ordered by Location.X. Add puts an item in a new row below every item's Location.Y plus
    /// Size.Height (at least 1), and AddItem shifts neighbours in the row, or the rows below, to
    /// make room. Items are attached to the owning LayoutControl (the one set through RootOwner for
    /// the root, else the inherited owner) so their controls join it, and they are detached from it
    /// when removed or cleared. MeasureHeight and Arrange share GetRows, MeasureRow and GetWidths,
    /// so a row is measured and placed with the same widths. Each item gets a share of the inner
    /// width in proportion to its Size.Width (100 when unset); any item whose width ConstrainWidth
    /// changes keeps that width, and what is left is shared again among the others. A header bar
    /// shows only for a non-root group with visible borders and text; a collapsed group with a
    /// header is two pixels taller than the header and hides its items.
    /// </summary>
    public class LayoutControlGroup : BaseLayoutItem
    {
        private const int BorderIndent = 4;
        private LayoutControl _rootOwner;
        private LayoutGroupHeader _header;
        private bool _expanded = true;
        private bool _expandButtonVisible;
        private bool _groupBordersVisible = true;
        private Rectangle _frame;

        public LayoutControlGroup()
        {
            Items = new LayoutGroupItemCollection(this);
            AppearanceGroup = new AppearanceObject();
            AppearanceGroup.Changed += (s, e) => OnItemChanged();
            CaptionImageOptions = new LayoutGroupCaptionImageOptions(this);
            CustomHeaderButtons = new CustomHeaderButtonCollection(this);
            Padding = new Padding(BorderIndent, BorderIndent, BorderIndent, BorderIndent);
        }

        public event BaseButtonEventHandler CustomButtonClick;

        public LayoutGroupItemCollection Items { get; }

        public AppearanceObject AppearanceGroup { get; }

        public LayoutGroupCaptionImageOptions CaptionImageOptions { get; }

        public Image CaptionImage
        {
            get => CaptionImageOptions.Image;
            set => CaptionImageOptions.Image = value;
        }

        public CustomHeaderButtonCollection CustomHeaderButtons { get; }

        public GroupElementLocation HeaderButtonsLocation { get; set; } = GroupElementLocation.Default;

        public Locations TextLocation { get; set; } = Locations.Default;

        public DefaultBoolean EnableIndentsWithoutBorders { get; set; } = DefaultBoolean.Default;

        public bool AllowCustomizeChildren { get; set; } = true;

        public bool ExpandOnDoubleClick { get; set; }

        public bool ExpandButtonVisible
        {
            get => _expandButtonVisible;
            set { _expandButtonVisible = value; OnItemChanged(); }
        }

        public bool Expanded
        {
            get => _expanded;
            set { _expanded = value; OnItemChanged(); }
        }

        public bool GroupBordersVisible
        {
            get => _groupBordersVisible;
            set { _groupBordersVisible = value; OnItemChanged(); }
        }

        internal override LayoutControl Owner => _rootOwner ?? base.Owner;

        internal LayoutControl RootOwner
        {
            set => _rootOwner = value;
        }

        /// <summary>Adds an item in a new row below the others.</summary>
        public void Add(BaseLayoutItem item)
        {
            item.Location = new Point(0, NextRowY());
            AddCore(item);
            OnItemChanged();
        }

        public void AddItem(BaseLayoutItem item)
        {
            Add(item);
        }

        /// <summary>Adds an item next to another one (InsertType.Left: in its row, before it).</summary>
        public void AddItem(BaseLayoutItem item, BaseLayoutItem baseItem, InsertType insertType)
        {
            if (baseItem == null || !Items.List.Contains(baseItem))
            {
                Add(item);
                return;
            }
            var at = baseItem.Location;
            switch (insertType)
            {
                case InsertType.Left:
                    ShiftRow(at.Y, at.X, 1);
                    item.Location = at;
                    break;
                case InsertType.Right:
                    ShiftRow(at.Y, at.X + 1, 1);
                    item.Location = new Point(at.X + 1, at.Y);
                    break;
                case InsertType.Top:
                    ShiftRows(at.Y, 1);
                    item.Location = new Point(0, at.Y);
                    break;
                default:
                    ShiftRows(at.Y + 1, 1);
                    item.Location = new Point(0, at.Y + 1);
                    break;
            }
            AddCore(item);
            OnItemChanged();
        }

        /// <summary>Adds a new group with the caption below the other items and returns it.</summary>
        public LayoutControlGroup AddGroup(string caption)
        {
            var group = new LayoutControlGroup { Text = caption, Name = caption };
            Add(group);
            return group;
        }

        public void Remove(BaseLayoutItem item)
        {
            if (!Items.List.Remove(item))
            {
                return;
            }
            var owner = Owner;
            if (owner != null)
            {
                item.Detach(owner);
            }
            item.Parent = null;
            OnItemChanged();
        }

        public void Clear()
        {
            var owner = Owner;
            foreach (var item in Items.List.ToArray())
            {
                if (owner != null)
                {
                    item.Detach(owner);
                }
                item.Parent = null;
            }
            Items.List.Clear();
            OnItemChanged();
        }

        public void BeginUpdate()
        {
            Owner?.BeginUpdate();
        }

        public void EndUpdate()
        {
            Owner?.EndUpdate();
        }

        internal void AddCore(BaseLayoutItem item)
        {
            item.Parent?.Items.List.Remove(item);
            item.Parent = this;
            Items.List.Add(item);
            var owner = Owner;
            if (owner != null)
            {
                AttachTree(item, owner);
            }
        }

        internal void RaiseCustomButtonClick(IBaseButton button)
        {
            CustomButtonClick?.Invoke(this, new BaseButtonEventArgs(button));
        }

        internal override void Attach(LayoutControl owner)
        {
            foreach (var item in Items)
            {
                AttachTree(item, owner);
            }
        }

        private static void AttachTree(BaseLayoutItem item, LayoutControl owner)
        {
            item.Attach(owner);
        }

        private bool ShowsHeader(LayoutControl owner)
        {
            return GroupBordersVisible && TextVisible && owner.Root != this;
        }

        internal override int MeasureHeight(LayoutControl owner, int width)
        {
            var height = ShowsHeader(owner) ? LayoutGroupHeader.HeaderHeight : 0;
            if (!_expanded && ShowsHeader(owner))
            {
                return height + 2;
            }
            var inner = InnerWidth(width);
            foreach (var row in GetRows())
            {
                height += MeasureRow(owner, row, inner);
            }
            return height + Padding.Top + Padding.Bottom;
        }

        internal override void Arrange(LayoutControl owner, Rectangle bounds)
        {
            var y = bounds.Y;
            if (ShowsHeader(owner))
            {
                if (_header == null)
                {
                    _header = new LayoutGroupHeader(this);
                    owner.Controls.Add(_header);
                }
                _header.UpdateFromGroup();
                _header.Bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, LayoutGroupHeader.HeaderHeight);
                _header.Visible = true;
                y += LayoutGroupHeader.HeaderHeight;
            }
            else if (_header != null)
            {
                _header.Visible = false;
            }
            _frame = GroupBordersVisible && owner.Root != this ? bounds : Rectangle.Empty;
            if (!_frame.IsEmpty)
            {
                owner.AddFrame(_frame, AppearanceGroup.Options.UseBorderColor ? AppearanceGroup.BorderColor : Color.Empty);
            }
            if (!_expanded && ShowsHeader(owner))
            {
                foreach (var item in Items)
                {
                    item.Hide(owner);
                }
                return;
            }
            var x = bounds.X + Padding.Left;
            y += Padding.Top;
            var inner = InnerWidth(bounds.Width);
            var shown = new HashSet<BaseLayoutItem>();
            foreach (var row in GetRows())
            {
                var rowHeight = MeasureRow(owner, row, inner);
                var widths = GetWidths(row, inner);
                var left = x;
                for (var i = 0; i < row.Count; i++)
                {
                    var height = row.Count == 1 ? rowHeight : Math.Min(rowHeight, row[i].MeasureHeight(owner, widths[i]));
                    row[i].Arrange(owner, new Rectangle(left, y, widths[i], height));
                    shown.Add(row[i]);
                    left += widths[i];
                }
                y += rowHeight;
            }
            foreach (var item in Items.Where(i => !shown.Contains(i)))
            {
                item.Hide(owner);
            }
        }

        internal override void Hide(LayoutControl owner)
        {
            if (_header != null)
            {
                _header.Visible = false;
            }
            foreach (var item in Items)
            {
                item.Hide(owner);
            }
        }

        internal override void Detach(LayoutControl owner)
        {
            if (_header != null)
            {
                owner.Controls.Remove(_header);
                _header.Dispose();
                _header = null;
            }
            foreach (var item in Items)
            {
                item.Detach(owner);
            }
        }

        /// <summary>Its widest row of items at their minimum widths, within its padding.</summary>
        internal override int MinWidth =>
            Math.Max(base.MinWidth, Padding.Left + Padding.Right + GetRows().Select(row => row.Sum(i => i.MinWidth)).DefaultIfEmpty(0).Max());

        private int InnerWidth(int width)
        {
            return Math.Max(0, width - Padding.Left - Padding.Right);
        }

        /// <summary>The shown items in rows: one row per Location.Y, each ordered by Location.X.</summary>
        private List<List<BaseLayoutItem>> GetRows()
        {
            return Items.Where(i => i.IsShown)
                .GroupBy(i => i.Location.Y)
                .OrderBy(g => g.Key)
                .Select(g => g.OrderBy(i => i.Location.X).ToList())
                .ToList();
        }

        private static int MeasureRow(LayoutControl owner, List<BaseLayoutItem> row, int width)
        {
            var widths = GetWidths(row, width);
            var height = 0;
            for (var i = 0; i < row.Count; i++)
            {
                // Blank space does not make a row with content taller.
                if (row[i] is EmptySpaceItem && row.Count > 1)
                {
                    continue;
                }
                height = Math.Max(height, row[i].MeasureHeight(owner, widths[i]));
            }
            return height;
        }

        /// <summary>
        /// Shares a row's width among its items in proportion to their designed widths, no item
        /// wider than its MaxSize nor narrower than its MinWidth (the row then runs wider).
        /// </summary>
        private static int[] GetWidths(List<BaseLayoutItem> row, int width)
        {
            var weights = row.Select(i => (double)(i.Size.Width > 0 ? i.Size.Width : 100)).ToArray();
            var widths = new int[row.Count];
            var capped = new bool[row.Count];
            var remaining = width;
            for (var pass = 0; pass < row.Count; pass++)
            {
                var total = weights.Where((w, i) => !capped[i]).Sum();
                if (total <= 0)
                {
                    break;
                }
                var changed = false;
                var share = remaining;
                for (var i = 0; i < row.Count; i++)
                {
                    if (capped[i])
                    {
                        continue;
                    }
                    widths[i] = (int)(share * weights[i] / total);
                    var limited = row[i].ConstrainWidth(widths[i]);
                    if (limited != widths[i])
                    {
                        widths[i] = limited;
                        capped[i] = true;
                        remaining -= limited;
                        changed = true;
                    }
                }
                if (!changed)
                {
                    break;
                }
            }
            return widths;
        }

        private int NextRowY()
        {
            if (Items.Count == 0)
            {
                return 0;
            }
            return Items.Max(i => i.Location.Y + Math.Max(1, i.Size.Height));
        }

        private void ShiftRow(int y, int fromX, int by)
        {
            foreach (var item in Items.Where(i => i.Location.Y == y && i.Location.X >= fromX))
            {
                item.Location = new Point(item.Location.X + by, item.Location.Y);
            }
        }

        private void ShiftRows(int fromY, int by)
        {
            foreach (var item in Items.Where(i => i.Location.Y >= fromY))
            {
                item.Location = new Point(item.Location.X, item.Location.Y + by);
            }
        }
    }
}
