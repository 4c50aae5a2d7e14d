// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemTrackBar (DevExpress WinForms): the
// range, step and labels of a track bar.
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemTrackBar : RepositoryItem
    {
        private bool _autoSize = true;
        private int _maximum = 10;
        private int _largeChange = 5;
        private bool _showLabels;
        private bool _showValueToolTip;

        public RepositoryItemTrackBar()
        {
            LabelAppearance = new AppearanceObject();
            LabelAppearance.Changed += (s, e) => OnPropertiesChanged();
            Labels = new TrackBarLabelCollection();
            Labels.Changed += (s, e) => OnPropertiesChanged();
        }

        public AppearanceObject LabelAppearance { get; }

        public TrackBarLabelCollection Labels { get; }

        public bool AutoSize
        {
            get => _autoSize;
            set { _autoSize = value; OnPropertiesChanged(); }
        }

        public int Maximum
        {
            get => _maximum;
            set { _maximum = value; OnPropertiesChanged(); }
        }

        public int LargeChange
        {
            get => _largeChange;
            set { _largeChange = value; OnPropertiesChanged(); }
        }

        public bool ShowLabels
        {
            get => _showLabels;
            set { _showLabels = value; OnPropertiesChanged(); }
        }

        public bool ShowValueToolTip
        {
            get => _showValueToolTip;
            set { _showValueToolTip = value; OnPropertiesChanged(); }
        }
    }
}
