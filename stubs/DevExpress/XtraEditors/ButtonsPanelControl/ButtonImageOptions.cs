// Stands in for DevExpress.XtraEditors.ButtonsPanelControl.ButtonImageOptions (DevExpress WinForms):
// the images of a header button; the first image of Glyphs is drawn.
using DevExpress.Utils;

namespace DevExpress.XtraEditors.ButtonsPanelControl
{
    public class ButtonImageOptions
    {
        /// <summary>An ImageCollection or a WinForms ImageList.</summary>
        public object Glyphs { get; set; }
    }
}
