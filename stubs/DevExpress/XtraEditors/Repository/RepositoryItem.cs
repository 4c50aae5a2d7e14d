// Stands in for DevExpress.XtraEditors.Repository.RepositoryItem (DevExpress WinForms): the settings
// of an editor (its Properties). A change is passed on to the editor that owns the settings.
using System;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool _autoHeight = true;
        private bool _readOnly;
        private bool _allowFocused = true;
        private string _nullText = string.Empty;
        private BorderStyles _borderStyle = BorderStyles.Default;

        public RepositoryItem()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => OnPropertiesChanged();
        }

        internal event EventHandler PropertiesChanged;

        public string Name { get; set; }

        public AppearanceObject Appearance { get; }

        public bool AutoHeight
        {
            get => _autoHeight;
            set { _autoHeight = value; OnPropertiesChanged(); }
        }

        public bool ReadOnly
        {
            get => _readOnly;
            set { _readOnly = value; OnPropertiesChanged(); }
        }

        public bool AllowFocused
        {
            get => _allowFocused;
            set { _allowFocused = value; OnPropertiesChanged(); }
        }

        /// <summary>The text shown while the editor's value is null.</summary>
        public string NullText
        {
            get => _nullText;
            set { _nullText = value ?? string.Empty; OnPropertiesChanged(); }
        }

        public BorderStyles BorderStyle
        {
            get => _borderStyle;
            set { _borderStyle = value; OnPropertiesChanged(); }
        }

        protected void OnPropertiesChanged()
        {
            PropertiesChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Empty in this stub, so each setting made during designer initialization raises
        /// PropertiesChanged at once; DevExpress holds such updates until EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
