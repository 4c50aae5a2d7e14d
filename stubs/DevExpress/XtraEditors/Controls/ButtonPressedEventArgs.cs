// Stands in for DevExpress.XtraEditors.Controls.ButtonPressedEventArgs and ButtonPressedEventHandler
// (DevExpress WinForms): which editor button was clicked.
using System;

namespace DevExpress.XtraEditors.Controls
{
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }
}
