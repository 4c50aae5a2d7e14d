// Stands in for DevExpress.XtraTreeList.TreeList (DevExpress WinForms): a tree of the rows of
// DataSource (nested by KeyFieldName/ParentFieldName) with check boxes and editable columns, shown in
// a WinForms DataGridView: one grid row per visible node, indented under its parent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class TreeList : Control, ISupportInitialize
    {
        private const string CheckColumnName = "__check";
        private readonly DataGridView _grid;
        private readonly List<TreeListNode> _rows = new List<TreeListNode>();
        private readonly List<TreeListColumn> _shownColumns = new List<TreeListColumn>();
        private object _dataSource;
        private bool _filling;

        public TreeList()
        {
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AutoGenerateColumns = false,
                RowHeadersVisible = false,
                MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.CellSelect,
                EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2,
                BackgroundColor = System.Drawing.SystemColors.Window
            };
            _grid.CellContentClick += OnCellContentClick;
            _grid.CellMouseClick += OnCellMouseClick;
            _grid.CellBeginEdit += OnCellBeginEdit;
            _grid.CellEndEdit += OnCellEndEdit;
            _grid.CurrentCellChanged += (s, e) =>
            {
                var row = _grid.CurrentCell?.RowIndex ?? -1;
                if (!_filling && row >= 0 && row < _rows.Count)
                {
                    FocusedNode = _rows[row];
                }
            };
            Controls.Add(_grid);
            OptionsView.Changed += (s, e) => RefreshDataSource();
        }

        public event NodeEventHandler AfterCheckNode;

        public event CancelEventHandler ShowingEditor;

        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();

        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();

        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();

        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();

        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();

        public string KeyFieldName { get; set; } = "ID";

        public string ParentFieldName { get; set; } = "ParentID";

        public TreeListNodes Nodes { get; } = new TreeListNodes();

        /// <summary>
        /// This is a plain property in this stub: setting it raises no FocusedNodeChanged event,
        /// unlike DevExpress, and the grid's current cell moves to the node only when the rows are
        /// next rebuilt.
        /// </summary>
        public TreeListNode FocusedNode { get; set; }

        public object DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                RefreshDataSource();
            }
        }

        /// <summary>Builds the nodes from the data source again.</summary>
        public void RefreshDataSource()
        {
            Nodes.Clear();
            FocusedNode = null;
            // Only a source that is an IEnumerable is read, and fields are looked up as public
            // properties by reflection; a DataTable, which DevExpress binds through IListSource,
            // gives no nodes here, and the column values of DataRowView records are not found as
            // properties.
            var records = (_dataSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            var byParent = records.GroupBy(r => Convert.ToString(GetMember(r, ParentFieldName)) ?? string.Empty)
                .ToDictionary(g => g.Key, g => g.ToList());
            var keys = new HashSet<string>(records.Select(r => Convert.ToString(GetMember(r, KeyFieldName)) ?? string.Empty));
            // Top nodes are the records whose parent is not among the keys.
            foreach (var record in records.Where(r => !keys.Contains(Convert.ToString(GetMember(r, ParentFieldName)) ?? string.Empty)))
            {
                Nodes.Add(CreateNode(record, null, byParent, new HashSet<object>()));
            }
            ShowRows();
        }

        public void ExpandToLevel(int level)
        {
            foreach (var node in AllNodes())
            {
                node.SetExpandedQuiet(node.Level < level);
            }
            ShowRows();
        }

        public object GetDataRecordByNode(TreeListNode node)
        {
            return node?.Record;
        }

        /// <summary>Shows a node's check state and values again.</summary>
        public void RefreshNode(TreeListNode node)
        {
            var index = _rows.IndexOf(node);
            if (index >= 0)
            {
                FillRow(index);
            }
        }

        public override void Refresh()
        {
            ShowRows();
            base.Refresh();
        }

        internal void OnNodesExpandedChanged()
        {
            ShowRows();
        }

        private TreeListNode CreateNode(object record, TreeListNode parent, Dictionary<string, List<object>> byParent, HashSet<object> path)
        {
            var node = new TreeListNode(this, record, parent);
            path.Add(record);
            var key = Convert.ToString(GetMember(record, KeyFieldName)) ?? string.Empty;
            if (byParent.TryGetValue(key, out var children))
            {
                foreach (var child in children.Where(c => !path.Contains(c)))
                {
                    node.Nodes.Add(CreateNode(child, node, byParent, path));
                }
            }
            path.Remove(record);
            return node;
        }

        private IEnumerable<TreeListNode> AllNodes()
        {
            var stack = new Stack<TreeListNode>(Nodes.Reverse());
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                yield return node;
                foreach (var child in node.Nodes.Reverse())
                {
                    stack.Push(child);
                }
            }
        }

        private bool ShowsCheckBoxes => OptionsView.CheckBoxStyle == DefaultNodeCheckBoxStyle.Check;

        private void ShowRows()
        {
            _filling = true;
            try
            {
                CreateGridColumns();
                _rows.Clear();
                foreach (var node in Nodes)
                {
                    AddVisible(node);
                }
                _grid.Rows.Clear();
                if (_rows.Count > 0)
                {
                    _grid.Rows.Add(_rows.Count);
                }
                for (var i = 0; i < _rows.Count; i++)
                {
                    FillRow(i);
                }
                var focused = FocusedNode == null ? -1 : _rows.IndexOf(FocusedNode);
                if (focused >= 0 && _grid.Columns.Count > 0)
                {
                    _grid.CurrentCell = _grid.Rows[focused].Cells[_grid.Columns.Count - 1];
                }
            }
            finally
            {
                _filling = false;
            }
        }

        private void AddVisible(TreeListNode node)
        {
            _rows.Add(node);
            if (!node.Expanded)
            {
                return;
            }
            foreach (var child in node.Nodes)
            {
                AddVisible(child);
            }
        }

        private void CreateGridColumns()
        {
            var shown = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex < 0 ? int.MaxValue : c.VisibleIndex).ToList();
            var checkCount = ShowsCheckBoxes ? 1 : 0;
            if (shown.SequenceEqual(_shownColumns) && _grid.Columns.Count == shown.Count + checkCount)
            {
                return;
            }
            _shownColumns.Clear();
            _shownColumns.AddRange(shown);
            _grid.Columns.Clear();
            if (ShowsCheckBoxes)
            {
                _grid.Columns.Add(new DataGridViewCheckBoxColumn
                {
                    Name = CheckColumnName,
                    HeaderText = string.Empty,
                    ThreeState = true,
                    Width = 28,
                    ReadOnly = true
                });
            }
            foreach (var column in shown)
            {
                // Every column is a plain text box column in this stub: a column's ColumnEdit
                // editor is not used, and headers never sort, unlike DevExpress, which sorts on a
                // header click when AllowSort is set.
                var gridColumn = new DataGridViewTextBoxColumn
                {
                    HeaderText = column.Caption,
                    Width = Math.Max(column.MinWidth, column.Width),
                    ReadOnly = !column.Editable,
                    SortMode = DataGridViewColumnSortMode.NotSortable
                };
                gridColumn.DefaultCellStyle.Alignment = GetAlignment(column.AppearanceCell);
                gridColumn.HeaderCell.Style.Alignment = GetAlignment(column.AppearanceHeader);
                _grid.Columns.Add(gridColumn);
            }
            if (_grid.Columns.Count > 0)
            {
                _grid.Columns[_grid.Columns.Count - 1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
        }

        private static DataGridViewContentAlignment GetAlignment(Utils.AppearanceObject appearance)
        {
            if (!appearance.Options.UseTextOptions)
            {
                return DataGridViewContentAlignment.MiddleLeft;
            }
            switch (appearance.TextOptions.HAlignment)
            {
                case Utils.HorzAlignment.Center:
                    return DataGridViewContentAlignment.MiddleCenter;
                case Utils.HorzAlignment.Far:
                    return DataGridViewContentAlignment.MiddleRight;
                default:
                    return DataGridViewContentAlignment.MiddleLeft;
            }
        }

        private int FirstDataColumn => ShowsCheckBoxes ? 1 : 0;

        private void FillRow(int index)
        {
            var node = _rows[index];
            var row = _grid.Rows[index];
            var wasFilling = _filling;
            _filling = true;
            try
            {
                if (ShowsCheckBoxes)
                {
                    row.Cells[0].Value = node.CheckState;
                }
                for (var i = 0; i < _shownColumns.Count; i++)
                {
                    var text = Convert.ToString(GetMember(node.Record, _shownColumns[i].FieldName)) ?? string.Empty;
                    if (i == 0)
                    {
                        // The first column carries the tree: an indent per level and the expand mark.
                        var mark = node.Nodes.Count == 0 ? "   " : node.Expanded ? "▾ " : "▸ ";
                        text = new string(' ', node.Level * 4) + mark + text;
                    }
                    row.Cells[FirstDataColumn + i].Value = text;
                }
            }
            finally
            {
                _filling = wasFilling;
            }
        }

        private void OnCellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= _rows.Count || e.ColumnIndex != FirstDataColumn || _shownColumns.Count == 0)
            {
                return;
            }
            var node = _rows[e.RowIndex];
            var markEnd = (node.Level * 4 + 2) * TextRenderer.MeasureText(" ", _grid.Font).Width + 16;
            if (node.Nodes.Count > 0 && e.X <= markEnd)
            {
                node.Expanded = !node.Expanded;
            }
        }

        private void OnCellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!ShowsCheckBoxes || e.ColumnIndex != 0 || e.RowIndex < 0 || e.RowIndex >= _rows.Count)
            {
                return;
            }
            var node = _rows[e.RowIndex];
            var state = node.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
            node.SetCheckStateQuiet(state);
            if (OptionsBehavior.AllowRecursiveNodeChecking)
            {
                SetDescendants(node, state);
                UpdateAncestors(node.ParentNode);
            }
            for (var i = 0; i < _rows.Count; i++)
            {
                FillRow(i);
            }
            // Only AfterCheckNode is raised here; DevExpress raises BeforeCheckNode first, and its
            // handler can stop the change.
            AfterCheckNode?.Invoke(this, new NodeEventArgs(node));
        }

        private static void SetDescendants(TreeListNode node, CheckState state)
        {
            foreach (var child in node.Nodes)
            {
                child.SetCheckStateQuiet(state);
                SetDescendants(child, state);
            }
        }

        private static void UpdateAncestors(TreeListNode node)
        {
            while (node != null)
            {
                var all = node.Nodes.All(c => c.CheckState == CheckState.Checked);
                var none = node.Nodes.All(c => c.CheckState == CheckState.Unchecked);
                node.SetCheckStateQuiet(all ? CheckState.Checked : none ? CheckState.Unchecked : CheckState.Indeterminate);
                node = node.ParentNode;
            }
        }

        private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= _rows.Count)
            {
                return;
            }
            FocusedNode = _rows[e.RowIndex];
            var args = new CancelEventArgs();
            ShowingEditor?.Invoke(this, args);
            e.Cancel = args.Cancel;
        }

        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var columnIndex = e.ColumnIndex - FirstDataColumn;
            if (e.RowIndex < 0 || e.RowIndex >= _rows.Count || columnIndex < 0 || columnIndex >= _shownColumns.Count)
            {
                return;
            }
            var record = _rows[e.RowIndex].Record;
            var property = record?.GetType().GetProperty(_shownColumns[columnIndex].FieldName);
            if (property != null && property.CanWrite)
            {
                var text = Convert.ToString(_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                try
                {
                    var converter = TypeDescriptor.GetConverter(property.PropertyType);
                    // The value is written straight to the record's property, and no
                    // CellValueChanging or CellValueChanged event is raised, unlike DevExpress.
                    property.SetValue(record, converter.ConvertFromString(text), null);
                }
                catch (Exception ex) when (ex is FormatException || ex.InnerException is FormatException || ex is NotSupportedException)
                {
                    // A value that does not fit the field is dropped; the row shows the stored value.
                }
            }
            BeginInvoke(new Action(() => RefreshNode(_rows.ElementAtOrDefault(e.RowIndex))));
        }

        private static object GetMember(object record, string member)
        {
            if (record == null || string.IsNullOrEmpty(member))
            {
                return null;
            }
            return record.GetType().GetProperty(member)?.GetValue(record, null);
        }

        /// <summary>
        /// BeginInit and EndInit are empty in this stub, so each change takes effect at once,
        /// whereas DevExpress holds back updates until EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
