// Stands in for DevExpress.XtraTreeList.Nodes.TreeListNode (DevExpress WinForms): a row of a tree
// list, with its check state, expanded state and child nodes.
using System.Windows.Forms;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        private CheckState _checkState = CheckState.Unchecked;
        private bool _expanded;

        internal TreeListNode(TreeList treeList, object record, TreeListNode parentNode)
        {
            TreeList = treeList;
            Record = record;
            ParentNode = parentNode;
            Level = parentNode == null ? 0 : parentNode.Level + 1;
        }

        public TreeList TreeList { get; }

        public TreeListNode ParentNode { get; }

        public int Level { get; }

        public TreeListNodes Nodes { get; } = new TreeListNodes();

        public CheckState CheckState
        {
            get => _checkState;
            set
            {
                _checkState = value;
                TreeList.RefreshNode(this);
            }
        }

        public bool Checked
        {
            get => _checkState == CheckState.Checked;
            set => CheckState = value ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>
        /// Setting Expanded raises no BeforeExpand, AfterExpand, BeforeCollapse or AfterCollapse
        /// event here, unlike DevExpress; it only rebuilds the grid rows.
        /// </summary>
        public bool Expanded
        {
            get => _expanded;
            set
            {
                _expanded = value;
                TreeList.OnNodesExpandedChanged();
            }
        }

        internal object Record { get; }

        /// <summary>Expands the node and all its descendants.</summary>
        public void ExpandAll()
        {
            SetExpandedDeep(this);
            TreeList.OnNodesExpandedChanged();
        }

        private static void SetExpandedDeep(TreeListNode node)
        {
            node._expanded = true;
            foreach (var child in node.Nodes)
            {
                SetExpandedDeep(child);
            }
        }

        internal void SetCheckStateQuiet(CheckState state)
        {
            _checkState = state;
        }

        internal void SetExpandedQuiet(bool expanded)
        {
            _expanded = expanded;
        }
    }
}
