// Stands in for DevExpress.XtraGrid.Views.Layout.LayoutViewAppearances (DevExpress WinForms): the
// looks of the parts of a layout view.
using DevExpress.Utils;

namespace DevExpress.XtraGrid.Views.Layout
{
    public class LayoutViewAppearances
    {
        public AppearanceObject Card { get; } = new AppearanceObject();

        public AppearanceObject CardCaption { get; } = new AppearanceObject();

        public AppearanceObject FocusedCardCaption { get; } = new AppearanceObject();

        public AppearanceObject SelectedCardCaption { get; } = new AppearanceObject();

        public AppearanceObject SelectionFrame { get; } = new AppearanceObject();
    }
}
