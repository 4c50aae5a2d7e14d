// Stands in for DevExpress.XtraGrid.Views.Layout.LayoutViewOptionsView (DevExpress WinForms).
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Layout
{
    /// <summary>
    /// LayoutView here uses only ShowHeaderPanel, to show or hide the list's column headers.
    /// </summary>
    public class LayoutViewOptionsView
    {
        public CardsAlignment CardsAlignment { get; set; } = CardsAlignment.Center;

        public bool ShowCardCaption { get; set; } = true;

        public bool ShowCardExpandButton { get; set; } = true;

        public bool ShowCardFieldBorders { get; set; }

        public ShowFilterPanelMode ShowFilterPanelMode { get; set; } = ShowFilterPanelMode.Default;

        public bool ShowHeaderPanel { get; set; } = true;

        public LayoutViewMode ViewMode { get; set; } = LayoutViewMode.SingleRecord;
    }
}
