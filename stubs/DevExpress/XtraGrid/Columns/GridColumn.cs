// Stands in for DevExpress.XtraGrid.Columns.GridColumn (DevExpress WinForms): a column of a grid view:
// the data member it shows, its caption and in-place editor.
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn : Component
    {
        public string Name { get; set; }

        public string Caption { get; set; } = string.Empty;

        public string FieldName { get; set; } = string.Empty;

        public RepositoryItem ColumnEdit { get; set; }

        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();

        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();

        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();

        public OptionsColumnFilter OptionsFilter { get; } = new OptionsColumnFilter();

        /// <summary>The value of the column's field in a data row.</summary>
        internal object GetValue(object row)
        {
            if (row == null || string.IsNullOrEmpty(FieldName))
            {
                return null;
            }
            var property = row.GetType().GetProperty(FieldName);
            return property?.GetValue(row, null);
        }
    }
}
