// Stands in for DevExpress.XtraEditors.ButtonsPanelControl.GroupBoxButton (DevExpress WinForms): a
// custom button in the header of a layout group.
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors.ButtonPanel;

namespace DevExpress.XtraEditors.ButtonsPanelControl
{
    public class GroupBoxButton : IBaseButton
    {
        public GroupBoxButton(string caption, bool visible, ButtonImageOptions imageOptions)
        {
            Caption = caption;
            Visible = visible;
            ImageOptions = imageOptions ?? new ButtonImageOptions();
        }

        public string Caption { get; set; }

        public bool Visible { get; set; }

        public ButtonImageOptions ImageOptions { get; }

        public string ToolTip { get; set; } = string.Empty;

        public bool UseCaption { get; set; } = true;

        public object Tag { get; set; }

        /// <summary>The first image of the glyphs, or null.</summary>
        internal Image GetImage()
        {
            return ImageCollection.GetImage(ImageOptions.Glyphs, 0);
        }
    }
}
