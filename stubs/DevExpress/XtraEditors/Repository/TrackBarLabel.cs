// Stands in for DevExpress.XtraEditors.Repository.TrackBarLabel (DevExpress WinForms): a text shown
// under a track bar at a value.
namespace DevExpress.XtraEditors.Repository
{
    public class TrackBarLabel
    {
        public string Label { get; set; } = string.Empty;

        public int Value { get; set; }
    }
}
