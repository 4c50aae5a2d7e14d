// Stands in for DevExpress.XtraEditors.Controls.EditorButton (DevExpress WinForms): a button beside
// the text of an editor (drop-down arrow, delete, or an image button with a tag).
using System;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
            ImageOptions = new EditorButtonImageOptions();
            ImageOptions.Changed += (s, e) => Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// This stub ignores the image alignment, shortcut and appearance arguments, which the
        /// DevExpress EditorButton keeps as properties; only caption, width, enabled, visible,
        /// side, tool tip, tag and image are stored.
        /// </summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            HorzAlignment imageAlignment, Image image, KeyShortcut shortcut, AppearanceObject appearance,
            string toolTip, object tag)
            : this(kind)
        {
            Init(caption, width, enabled, visible, isLeft, toolTip, tag);
            ImageOptions.Image = image;
        }

        /// <summary>
        /// Here too the shortcut, appearances, super tip and tool tip anchor are ignored, unlike
        /// DevExpress, which keeps them on the button.
        /// </summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            EditorButtonImageOptions imageOptions, KeyShortcut shortcut, SerializableAppearanceObject appearance,
            SerializableAppearanceObject appearanceHovered, SerializableAppearanceObject appearancePressed,
            SerializableAppearanceObject appearanceDisabled, string toolTip, object tag, SuperToolTip superTip,
            ToolTipAnchor toolTipAnchor)
            : this(kind)
        {
            Init(caption, width, enabled, visible, isLeft, toolTip, tag);
            ImageOptions.Image = imageOptions?.Image;
        }

        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            ImageLocation imageLocation, Image image, KeyShortcut shortcut, SerializableAppearanceObject appearance,
            string toolTip, object tag, SuperToolTip superTip, bool enableImageTransparency)
            : this(kind)
        {
            Init(caption, width, enabled, visible, isLeft, toolTip, tag);
            ImageOptions.Image = image;
        }

        internal event EventHandler Changed;

        public ButtonPredefines Kind { get; }

        public EditorButtonImageOptions ImageOptions { get; }

        public Image Image
        {
            get => ImageOptions.Image;
            set => ImageOptions.Image = value;
        }

        public object Tag { get; set; }

        /// <summary>
        /// Caption through ToolTip are internal and set only by the constructors in this stub,
        /// while DevExpress exposes them as public settable properties.
        /// </summary>
        internal string Caption { get; private set; } = string.Empty;

        internal int Width { get; private set; } = -1;

        internal bool Enabled { get; private set; } = true;

        internal bool Visible { get; private set; } = true;

        internal bool IsLeft { get; private set; }

        internal string ToolTip { get; private set; } = string.Empty;

        private void Init(string caption, int width, bool enabled, bool visible, bool isLeft, string toolTip, object tag)
        {
            Caption = caption ?? string.Empty;
            Width = width;
            Enabled = enabled;
            Visible = visible;
            IsLeft = isLeft;
            ToolTip = toolTip ?? string.Empty;
            Tag = tag;
        }
    }
}
