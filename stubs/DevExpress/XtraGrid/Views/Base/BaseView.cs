// Stands in for DevExpress.XtraGrid.Views.Base.BaseView (DevExpress WinForms): a way a GridControl
// shows its rows.
using System.ComponentModel;

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        private GridControl _gridControl;

        internal BaseView()
        {
        }

        public string Name { get; set; }

        public GridControl GridControl
        {
            get => _gridControl;
            set
            {
                _gridControl = value;
                OnGridControlChanged();
            }
        }

        /// <summary>The data row shown at a row handle, or null.</summary>
        public abstract object GetRow(int rowHandle);

        /// <summary>Shows the grid's data source again.</summary>
        internal abstract void OnDataSourceChanged();

        internal abstract void OnGridControlChanged();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
