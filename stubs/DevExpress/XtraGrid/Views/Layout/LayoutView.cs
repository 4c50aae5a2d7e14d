// Stands in for DevExpress.XtraGrid.Views.Layout.LayoutView (DevExpress WinForms): shows the rows of
// its grid's data source as cards. Here each card is a row of the grid's WinForms ListView: its image
// field gives the row's picture, its other shown fields give the columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Layout.Events;
using DevExpress.XtraLayout;

namespace DevExpress.XtraGrid.Views.Layout
{
    public class LayoutView : BaseView
    {
        /// <summary>
        /// DevExpress draws the image chosen in CustomFieldCaptionImage beside the field's caption,
        /// but here a non-negative ImageIndex only adds this text mark, and which image it names is
        /// not used.
        /// </summary>
        private const string FocusMark = "▶ ";
        private readonly List<object> _rows = new List<object>();
        private ListView _list;
        private ImageList _images;

        public LayoutView()
        {
            HiddenItems = new HiddenItemsCollection(Refresh);
            OptionsSelection.Changed += (s, e) =>
            {
                if (_list != null)
                {
                    _list.MultiSelect = OptionsSelection.MultiSelect;
                }
            };
        }

        public event LayoutViewFieldCaptionImageEventHandler CustomFieldCaptionImage;

        public event EventHandler DoubleClick;

        public event SelectionChangedEventHandler SelectionChanged;

        public LayoutViewColumnCollection Columns { get; } = new LayoutViewColumnCollection();

        public HiddenItemsCollection HiddenItems { get; }

        public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();

        public LayoutViewCard TemplateCard { get; set; }

        public LayoutViewAppearances Appearance { get; } = new LayoutViewAppearances();

        public LayoutViewOptionsBehavior OptionsBehavior { get; } = new LayoutViewOptionsBehavior();

        public LayoutViewOptionsHeaderPanel OptionsHeaderPanel { get; } = new LayoutViewOptionsHeaderPanel();

        public LayoutViewOptionsSelection OptionsSelection { get; } = new LayoutViewOptionsSelection();

        public LayoutViewOptionsView OptionsView { get; } = new LayoutViewOptionsView();

        public BorderStyles BorderStyle { get; set; } = BorderStyles.Default;

        public string CardCaptionFormat { get; set; } = string.Empty;

        public int CardHorzInterval { get; set; }

        public Size CardMinSize { get; set; }

        /// <summary>The column of the field last clicked.</summary>
        public GridColumn FocusedColumn { get; set; }

        /// <summary>The row handle (index in display order) of the focused card, or -1.</summary>
        public int FocusedRowHandle
        {
            // Read-only in this stub, unlike DevExpress, where setting FocusedRowHandle moves the
            // focus to another card.
            get
            {
                if (_list == null)
                {
                    return -1;
                }
                if (_list.FocusedItem != null)
                {
                    return _list.FocusedItem.Index;
                }
                return _list.SelectedIndices.Count > 0 ? _list.SelectedIndices[0] : -1;
            }
        }

        public int[] GetSelectedRows()
        {
            return _list == null ? new int[0] : _list.SelectedIndices.Cast<int>().ToArray();
        }

        public override object GetRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < _rows.Count ? _rows[rowHandle] : null;
        }

        /// <summary>Shows the cards again (captions follow the focused card).</summary>
        public void Refresh()
        {
            if (_list == null)
            {
                return;
            }
            var columns = GetShownColumns();
            for (var rowHandle = 0; rowHandle < _list.Items.Count && rowHandle < _rows.Count; rowHandle++)
            {
                var item = _list.Items[rowHandle];
                for (var i = 0; i < columns.Count; i++)
                {
                    var text = GetCellText(rowHandle, columns[i]);
                    if (i == 0)
                    {
                        item.Text = text;
                    }
                    else
                    {
                        item.SubItems[i].Text = text;
                    }
                }
            }
        }

        internal override void OnGridControlChanged()
        {
            if (_list != null)
            {
                _list.SelectedIndexChanged -= OnListSelectionChanged;
                _list.DoubleClick -= OnListDoubleClick;
                _list.MouseDown -= OnListMouseDown;
            }
            _list = GridControl?.List;
            if (_list == null)
            {
                return;
            }
            _list.MultiSelect = OptionsSelection.MultiSelect;
            _list.SelectedIndexChanged += OnListSelectionChanged;
            _list.DoubleClick += OnListDoubleClick;
            _list.MouseDown += OnListMouseDown;
            OnDataSourceChanged();
        }

        internal override void OnDataSourceChanged()
        {
            _rows.Clear();
            if (GridControl?.DataSource is IEnumerable rows)
            {
                _rows.AddRange(rows.Cast<object>());
            }
            Sort();
            if (_list == null)
            {
                return;
            }
            var columns = GetShownColumns();
            var imageColumn = Columns.FirstOrDefault(c => c.ColumnEdit is RepositoryItemPictureEdit && !IsHidden(c));
            _list.BeginUpdate();
            try
            {
                _list.Items.Clear();
                _list.Columns.Clear();
                _list.HeaderStyle = OptionsView.ShowHeaderPanel ? ColumnHeaderStyle.Nonclickable : ColumnHeaderStyle.None;
                foreach (var column in columns)
                {
                    _list.Columns.Add(column.Caption, column.ColumnEdit is RepositoryItemMemoEdit ? 260 : 140);
                }
                var oldImages = _images;
                _images = new ImageList { ImageSize = new Size(32, 32), ColorDepth = ColorDepth.Depth24Bit };
                for (var rowHandle = 0; rowHandle < _rows.Count; rowHandle++)
                {
                    var item = new ListViewItem(columns.Count > 0 ? GetCellText(rowHandle, columns[0]) : _rows[rowHandle]?.ToString());
                    for (var i = 1; i < columns.Count; i++)
                    {
                        item.SubItems.Add(GetCellText(rowHandle, columns[i]));
                    }
                    if (imageColumn?.GetValue(_rows[rowHandle]) is Image image)
                    {
                        _images.Images.Add(image);
                        item.ImageIndex = _images.Images.Count - 1;
                    }
                    _list.Items.Add(item);
                }
                _list.SmallImageList = _images;
                oldImages?.Dispose();
            }
            finally
            {
                _list.EndUpdate();
            }
        }

        private void Sort()
        {
            // Only the first SortInfo entry with a direction is applied, and only when the data
            // source is read again, whereas DevExpress sorts by every entry in turn.
            var sort = SortInfo.FirstOrDefault(s => s.SortOrder != ColumnSortOrder.None);
            if (sort?.Column == null)
            {
                return;
            }
            var sorted = _rows.Select((row, index) => new { row, index, key = sort.Column.GetValue(row) as IComparable })
                .OrderBy(x => x.key, Comparer<IComparable>.Create((a, b) => a == null ? (b == null ? 0 : -1) : a.CompareTo(b)))
                .ThenBy(x => x.index)
                .Select(x => x.row)
                .ToList();
            if (sort.SortOrder == ColumnSortOrder.Descending)
            {
                sorted.Reverse();
            }
            _rows.Clear();
            _rows.AddRange(sorted);
        }

        private bool IsHidden(LayoutViewColumn column)
        {
            return column.LayoutViewField != null && column.LayoutViewField.IsHidden;
        }

        /// <summary>The columns shown as text: not hidden and not the image field.</summary>
        private List<LayoutViewColumn> GetShownColumns()
        {
            return Columns.Where(c => !IsHidden(c) && !(c.ColumnEdit is RepositoryItemPictureEdit)).ToList();
        }

        private string GetCellText(int rowHandle, LayoutViewColumn column)
        {
            var text = column.GetValue(_rows[rowHandle])?.ToString() ?? string.Empty;
            var args = new LayoutViewFieldCaptionImageEventArgs(rowHandle, column);
            CustomFieldCaptionImage?.Invoke(this, args);
            // A field given a caption image is marked before its text.
            return args.ImageIndex >= 0 ? FocusMark + text : text;
        }

        private void OnListMouseDown(object sender, MouseEventArgs e)
        {
            var hit = _list.HitTest(e.Location);
            if (hit.Item == null || hit.SubItem == null)
            {
                return;
            }
            var index = hit.Item.SubItems.IndexOf(hit.SubItem);
            var columns = GetShownColumns();
            if (index >= 0 && index < columns.Count)
            {
                FocusedColumn = columns[index];
            }
        }

        private void OnListSelectionChanged(object sender, EventArgs e)
        {
            // The arguments are empty here, whereas the DevExpress SelectionChangedEventArgs tell
            // which action changed the selection and for which row.
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        private void OnListDoubleClick(object sender, EventArgs e)
        {
            DoubleClick?.Invoke(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _images?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
