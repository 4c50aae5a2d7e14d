// Stands in for DevExpress.XtraEditors.Controls.ImageComboBoxItemCollection (DevExpress WinForms):
// the items of an image combo box.
namespace DevExpress.XtraEditors.Controls
{
    public class ImageComboBoxItemCollection : ComboBoxItemCollection
    {
    }
}
