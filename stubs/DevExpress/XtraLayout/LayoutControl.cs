// Stands in for DevExpress.XtraLayout.LayoutControl (DevExpress WinForms): a scrolling panel that
// places the controls of its Root group's items, each with its caption, in rows and collapsible
// groups.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.XtraLayout
{
    public class LayoutControl : Panel, IStyleController, System.ComponentModel.ISupportInitialize
    {
        private readonly List<KeyValuePair<Rectangle, Color>> _frames = new List<KeyValuePair<Rectangle, Color>>();
        private readonly ToolTip _toolTip = new ToolTip();
        private LayoutControlGroup _root;
        private int _updateCount;
        private bool _arranging;
        private object _images;

        public LayoutControl()
        {
            AutoScroll = true;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            HiddenItems = new HiddenItemsCollection(ArrangeItems);
        }

        public LayoutControlGroup Root
        {
            get => _root;
            set
            {
                if (_root != null)
                {
                    _root.RootOwner = null;
                }
                _root = value;
                if (_root != null)
                {
                    _root.RootOwner = this;
                    _root.Attach(this);
                }
                ArrangeItems();
            }
        }

        public HiddenItemsCollection HiddenItems { get; }

        /// <summary>The caption images (an ImageCollection or a WinForms ImageList).</summary>
        public object Images
        {
            get => _images;
            set
            {
                _images = value;
                ArrangeItems();
            }
        }

        public LayoutControlAppearance Appearance { get; } = new LayoutControlAppearance();

        public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();

        public bool AllowCustomization { get; set; } = true;

        public bool AllowCustomizationMenu { get; set; } = true;

        public override void Refresh()
        {
            ArrangeItems();
            base.Refresh();
        }

        internal void BeginUpdate()
        {
            _updateCount++;
        }

        internal void EndUpdate()
        {
            if (_updateCount > 0)
            {
                _updateCount--;
            }
            ArrangeItems();
        }

        /// <summary>Places every shown item and hides the others.</summary>
        internal void ArrangeItems()
        {
            // Before the handle exists the work is left to OnHandleCreated, so that a designer
            // setting many item properties does not lay out after each one.
            if (_updateCount > 0 || _arranging || _root == null || IsDisposed || !IsHandleCreated)
            {
                return;
            }
            _arranging = true;
            var minWidth = AutoScrollMinSize.Width;
            try
            {
                _frames.Clear();
                // Under Mono the vertical scroll bar covers the right of the client area instead of
                // narrowing it: items taller than the client keep clear of it.
                var clientWidth = ClientSize.Width;
                if (clientWidth == Width && _root.MeasureHeight(this, clientWidth) > ClientSize.Height)
                {
                    clientWidth -= SystemInformation.VerticalScrollBarWidth;
                }
                // Narrower than its items' minimum widths, the control scrolls sideways.
                var width = Math.Max(clientWidth, _root.MinWidth);
                var height = _root.MeasureHeight(this, width);
                var origin = AutoScrollPosition;
                _root.Arrange(this, new Rectangle(origin.X, origin.Y, width, height));
                foreach (var item in HiddenItems.Items)
                {
                    item.Hide(this);
                }
                AutoScrollMinSize = new Size(_root.MinWidth, height);
            }
            finally
            {
                _arranging = false;
            }
            // A layout control inside another one makes room there for its new minimum width.
            if (AutoScrollMinSize.Width != minWidth && Parent is LayoutControl outer)
            {
                outer.ArrangeItems();
            }
            Invalidate();
        }

        internal void AddFrame(Rectangle bounds, Color color)
        {
            _frames.Add(new KeyValuePair<Rectangle, Color>(bounds, color));
        }

        internal void SetToolTip(Control control, string text)
        {
            if (!string.IsNullOrEmpty(text) || !string.IsNullOrEmpty(_toolTip.GetToolTip(control)))
            {
                _toolTip.SetToolTip(control, text ?? string.Empty);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ArrangeItems();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            ArrangeItems();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var frame in _frames)
            {
                var color = frame.Value.IsEmpty ? SystemColors.ControlDark : frame.Value;
                using (var pen = new Pen(color))
                {
                    var rect = frame.Key;
                    e.Graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                }
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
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
