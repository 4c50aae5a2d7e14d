// Stands in for the Labels list of DevExpress.XtraEditors.Repository.RepositoryItemTrackBar
// (DevExpress WinForms).
using System;
using System.Collections.ObjectModel;

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// Clear raises no Changed here, so labels stay drawn; in DevExpress, clearing the labels
    /// redraws the track bar.
    /// </summary>
    public class TrackBarLabelCollection : Collection<TrackBarLabel>
    {
        internal event EventHandler Changed;

        public void AddRange(TrackBarLabel[] labels)
        {
            foreach (var label in labels)
            {
                Items.Add(label);
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void InsertItem(int index, TrackBarLabel item)
        {
            base.InsertItem(index, item);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
