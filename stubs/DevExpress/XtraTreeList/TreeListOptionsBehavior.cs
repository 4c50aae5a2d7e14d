// Stands in for DevExpress.XtraTreeList.TreeListOptionsBehavior (DevExpress WinForms).
namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsBehavior
    {
        /// <summary>Checking a node checks its descendants and updates its ancestors.</summary>
        public bool AllowRecursiveNodeChecking { get; set; }

        public bool PopulateServiceColumns { get; set; }
    }
}
