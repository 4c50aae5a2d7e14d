// Stands in for DevExpress.XtraGrid.Views.Layout.Events.LayoutViewFieldCaptionImageEventArgs and its
// handler (DevExpress WinForms): asks for the caption image of a field of a card.
using System;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Layout.Events
{
    public delegate void LayoutViewFieldCaptionImageEventHandler(object sender, LayoutViewFieldCaptionImageEventArgs e);

    public class LayoutViewFieldCaptionImageEventArgs : EventArgs
    {
        public LayoutViewFieldCaptionImageEventArgs(int rowHandle, GridColumn column)
        {
            RowHandle = rowHandle;
            Column = column;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        public int ImageIndex { get; set; } = -1;
    }
}
