// Stands in for DevExpress.XtraTreeList.Columns.TreeListColumn (DevExpress WinForms): a column of a
// tree list: the data member it shows, its caption, width and editor.
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn : Component
    {
        public string Name { get; set; }

        public string Caption { get; set; } = string.Empty;

        public string FieldName { get; set; } = string.Empty;

        public RepositoryItem ColumnEdit { get; set; }

        public bool Visible { get; set; }

        public int VisibleIndex { get; set; } = -1;

        public int Width { get; set; } = 100;

        public int MinWidth { get; set; } = 20;

        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();

        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();

        public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();

        internal bool Editable => OptionsColumn.AllowEdit && !OptionsColumn.ReadOnly;
    }
}
