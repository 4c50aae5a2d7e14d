// Stands in for DevExpress.XtraGrid.GridControl (DevExpress WinForms): shows the rows of DataSource
// through its MainView, in a WinForms ListView.
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class GridControl : Control, ISupportInitialize
    {
        private object _dataSource;
        private BaseView _mainView;

        public GridControl()
        {
            List = new ListView
            {
                Dock = DockStyle.Fill,
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false
            };
            Controls.Add(List);
        }

        public object DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                _mainView?.OnDataSourceChanged();
            }
        }

        public BaseView MainView
        {
            get => _mainView;
            set
            {
                _mainView = value;
                if (value != null && value.GridControl != this)
                {
                    value.GridControl = this;
                }
                _mainView?.OnDataSourceChanged();
            }
        }

        public BaseView DefaultView => _mainView;

        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();

        /// <summary>The list that shows the rows.</summary>
        internal ListView List { get; }

        /// <summary>
        /// Both do nothing in this stub, whereas the DevExpress GridControl holds back layout and
        /// data updates between BeginInit and EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
