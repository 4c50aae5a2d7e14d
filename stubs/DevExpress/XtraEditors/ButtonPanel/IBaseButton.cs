// Stands in for DevExpress.XtraEditors.ButtonPanel.IBaseButton (DevExpress WinForms): a button in a
// group header.
namespace DevExpress.XtraEditors.ButtonPanel
{
    public interface IBaseButton
    {
        string Caption { get; }

        string ToolTip { get; }

        bool UseCaption { get; }

        bool Visible { get; }

        object Tag { get; }
    }
}
