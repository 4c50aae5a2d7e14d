// Stands in for DevExpress.Data.SelectionChangedEventArgs and SelectionChangedEventHandler
// (DevExpress WinForms): raised when the selected rows of a view change.
using System;

namespace DevExpress.Data
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : EventArgs
    {
    }
}
