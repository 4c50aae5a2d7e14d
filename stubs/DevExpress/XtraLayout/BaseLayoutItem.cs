// Stands in for DevExpress.XtraLayout.BaseLayoutItem (DevExpress WinForms): an item that a
// LayoutControl places. Items in a group are laid out in rows: items with the same Location.Y share
// a row, ordered by Location.X; each row is as tall as its tallest item.
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraLayout.Utils;
using Padding = DevExpress.XtraLayout.Utils.Padding;

namespace DevExpress.XtraLayout
{
    public abstract class BaseLayoutItem : Component, ISupportInitialize
    {
        private string _text = string.Empty;
        private LayoutVisibility _visibility = LayoutVisibility.Always;
        private bool _textVisible = true;
        private Size _textSize;
        private Size _minSize;
        private Size _maxSize;
        private Padding _padding = new Padding(2, 2, 2, 2);
        private Padding _spacing;

        internal BaseLayoutItem()
        {
            AppearanceItemCaption = new AppearanceObject();
            AppearanceItemCaption.Changed += (s, e) => OnItemChanged();
        }

        public string Name { get; set; }

        public object Tag { get; set; }

        public string CustomizationFormText { get; set; }

        public bool AllowHotTrack { get; set; } = true;

        public Point Location { get; set; }

        public Size Size { get; set; }

        public SizeConstraintsType SizeConstraintsType { get; set; } = SizeConstraintsType.Default;

        public BaseLayoutItemOptionsToolTip OptionsToolTip { get; set; } = new BaseLayoutItemOptionsToolTip();

        public AppearanceObject AppearanceItemCaption { get; }

        public virtual string Text
        {
            get => _text;
            set { _text = value ?? string.Empty; OnItemChanged(); }
        }

        public bool TextVisible
        {
            get => _textVisible;
            set { _textVisible = value; OnItemChanged(); }
        }

        public Size TextSize
        {
            get => _textSize;
            set { _textSize = value; OnItemChanged(); }
        }

        public Size MinSize
        {
            get => _minSize;
            set { _minSize = value; OnItemChanged(); }
        }

        public Size MaxSize
        {
            get => _maxSize;
            set { _maxSize = value; OnItemChanged(); }
        }

        public Padding Padding
        {
            get => _padding;
            set { _padding = value; OnItemChanged(); }
        }

        public Padding Spacing
        {
            get => _spacing;
            set { _spacing = value; OnItemChanged(); }
        }

        public LayoutVisibility Visibility
        {
            get => _visibility;
            set { _visibility = value; OnItemChanged(); }
        }

        /// <summary>The group that holds the item.</summary>
        public LayoutControlGroup Parent { get; internal set; }

        /// <summary>True while the item is in the hidden items of its layout control or view.</summary>
        public bool IsHidden => HiddenIn != null;

        internal HiddenItemsCollection HiddenIn { get; set; }

        internal virtual LayoutControl Owner => Parent?.Owner;

        internal bool IsShown => _visibility == LayoutVisibility.Always && !IsHidden;

        /// <summary>The height the item needs for a given width, within MinSize and MaxSize.</summary>
        internal abstract int MeasureHeight(LayoutControl owner, int width);

        /// <summary>Places the item's control and captions in the given bounds and shows them.</summary>
        internal abstract void Arrange(LayoutControl owner, Rectangle bounds);

        /// <summary>Hides the item's control and captions.</summary>
        internal abstract void Hide(LayoutControl owner);

        /// <summary>Takes the item's control and captions out of the layout control.</summary>
        internal abstract void Detach(LayoutControl owner);

        /// <summary>Puts the item's control into the layout control.</summary>
        internal virtual void Attach(LayoutControl owner)
        {
        }

        internal int ConstrainHeight(int height)
        {
            if (_minSize.Height > 0)
            {
                height = Math.Max(height, _minSize.Height);
            }
            if (_maxSize.Height > 0)
            {
                height = Math.Min(height, _maxSize.Height);
            }
            return height;
        }

        /// <summary>The narrowest the item is laid out: its MinSize width.</summary>
        internal virtual int MinWidth => _minSize.Width;

        internal int ConstrainWidth(int width)
        {
            if (_maxSize.Width > 0)
            {
                width = Math.Min(width, _maxSize.Width);
            }
            return Math.Max(MinWidth, width);
        }

        /// <summary>The bounds less the item's spacing and padding.</summary>
        internal Rectangle GetContentBounds(Rectangle bounds)
        {
            var left = _spacing.Left + _padding.Left;
            var top = _spacing.Top + _padding.Top;
            var right = _spacing.Right + _padding.Right;
            var bottom = _spacing.Bottom + _padding.Bottom;
            return new Rectangle(bounds.X + left, bounds.Y + top, Math.Max(0, bounds.Width - left - right), Math.Max(0, bounds.Height - top - bottom));
        }

        internal int VerticalExtras => _spacing.Top + _spacing.Bottom + _padding.Top + _padding.Bottom;

        internal void OnItemChanged()
        {
            Owner?.ArrangeItems();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
