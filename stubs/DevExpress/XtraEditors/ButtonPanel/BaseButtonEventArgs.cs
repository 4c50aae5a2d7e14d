// Stands in for DevExpress.XtraEditors.ButtonPanel.BaseButtonEventArgs and BaseButtonEventHandler
// (DevExpress WinForms): which header button was clicked.
using System;

namespace DevExpress.XtraEditors.ButtonPanel
{
    public delegate void BaseButtonEventHandler(object sender, BaseButtonEventArgs e);

    public class BaseButtonEventArgs : EventArgs
    {
        public BaseButtonEventArgs(IBaseButton button)
        {
            Button = button;
        }

        public IBaseButton Button { get; }
    }
}
