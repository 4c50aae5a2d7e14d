// Stands in for the OptionsItemText of DevExpress.XtraGrid.Views.Layout.LayoutViewCard (DevExpress
// WinForms).
namespace DevExpress.XtraGrid.Views.Layout
{
    public class LayoutViewCardOptionsItemText
    {
        public int TextToControlDistance { get; set; } = 5;
    }
}
