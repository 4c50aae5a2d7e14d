/*
 * Edits the project's file output setting: which output nodes are written, with their titles and
 * order, plus the decimal places and two output switches. The constructor loads the saved setting
 * and the default Lua node list into a flat list of DTOs keyed by Id and ParentId, which the tree
 * list shows as a hierarchy. Check boxes are not bound to a column; they are drawn from each DTO's
 * ExecuteOutput on load and written back to the DTOs after each user check. OK keeps only checked
 * property nodes, replaces the setting's items with them and saves the setting to the current
 * project.
 */
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using SysaLix.AppUtils;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Project;
using SysaLix.EVSCore.ScriptLua;
using SysaLix.EVSLib.OutputSetting;
using SysaLix.EVSLib.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    public partial class FrmFileOutputSetting : RibbonForm
    {
        /// <summary>
        /// Flat data source for the tree, with parent and child links taken from Id and ParentId.
        /// The check handlers, sequence numbering and saving all read and write these same objects.
        /// </summary>
        private List<FileOutputSettingItemDto> _bindTreeListDtos = new List<FileOutputSettingItemDto>();
        /// <summary>
        /// Used as both the title and the property name of the item seeded into an empty setting.
        /// </summary>
        private readonly string SEQUENCE = "Sequence";
        private FileOutputSetting _fileOutputSetting;
        public FrmFileOutputSetting()
        {
            InitializeComponent();

            // The form has no border, so dragging the group area moves the window.
            groupMainContainer.MouseDown += (sender, args) => WinFormUtil.DragMoveEventHandler(Handle, args);
            btnOK.Click += BtnOK_Click;
            btnCancel.Click += BtnCancel_Click;

            // InitData must fill the DTO list before BindTreeList hands it to the tree.
            InitData();

            BindTreeList();
        }

        private void InitData()
        {
            ProjectManager.InitLuaVariable();

            // Falls back to a new setting when nothing is stored for the project.
            _fileOutputSetting = ProjectManager.CurrentProject.LoadSetting<FileOutputSetting>(ProjectSettingType.FileOutputSetting, false) ?? new FileOutputSetting();
            // An empty setting gets one Sequence item at position 1, already enabled, so the node
            // with that Id starts checked.
            if (!_fileOutputSetting.SettingItems.Any())
            {
                var item = new FileOutputSettingItem
                {
                    Title = SEQUENCE,
                    PropertyName = SEQUENCE,
                    Sequence = 1,
                    ExecuteOutput = true,
                };
                _fileOutputSetting.SettingItems.Add(item);
            }

            spnDecimalPlaceNumber.Value = _fileOutputSetting.DecimalPlaceNumber;
            ckbExecuteOutput.Checked = _fileOutputSetting.ExecuteOutput;
            chkSaveFilePerSN.Checked = _fileOutputSetting.SaveFilePerSN;

            // Nodes are ordered by Sort, and a saved item is matched to a node when its
            // PropertyName equals the node Id.
            var nodeDatas = EVSDataMgr.GetDefaultLuaNodes().OrderBy(o => o.Sort).ToList();

            _bindTreeListDtos.Clear();
            foreach (var nodeData in nodeDatas)
            {
                var item = _fileOutputSetting.SettingItems.FirstOrDefault(x => x.PropertyName == nodeData.Id);
                // A saved title wins. Otherwise, when the app flag is set, an Id ending in .NG
                // uses the Id without it, so A.NG shows as A; failing both, the node name is used.
                // Unsaved nodes start unchecked with sequence 0.
                var itemData = new FileOutputSettingItemDto
                {
                    Id = nodeData.Id,
                    Title = item?.Title ?? ((nodeData.Id.EndsWith(".NG") && AppSetting.Instance.TextValue4NgValueInFileOutput) ? nodeData.Id.Replace(".NG", "") :  nodeData.Name),
                    Name = nodeData.Name,
                    ParentId = nodeData.ParentId,
                    ExecuteOutput = item?.ExecuteOutput ?? false,
                    Sequence = item?.Sequence ?? 0,
                    IsPropertyNode = nodeData.IsOutputProperty
                };
                // Only tool nodes get the tool's name appended. The Id is stripped of its
                // leading character and its last two characters to get the flow number, and that
                // number is made zero-based. The title is not parsed, so a persisted custom title
                // on such a node does not affect loading.
                if (itemData.Id.StartsWith("T"))
                {
                    if (itemData.Id.Length == 4 || itemData.Id.Length == 5)
                    {
                        var tooName = itemData.Id.Substring(1, itemData.Id.Length - 1);
                        // Example: Id T102 gives tool name 102 and flow text 1, so index 0.
                        var index = Convert.ToInt32(tooName.Substring(0, tooName.Length - 2)) - 1;
                        // The continue also skips the Add below, so this node is left out of the
                        // tree; the same happens when the flow has no tool of that name.
                        if (index < 0)
                        {
                            continue;
                        }
                        var process = ProjectManager.CurrentProject.GetImageProcessFlow(index);
                        IAlgorithmTool algorithmTool = process.GetAlgorithmTool(tooName);
                        if (algorithmTool == null)
                        {
                            continue;
                        }
                        itemData.Title = itemData.Title + " " + algorithmTool.Name;
                    }
                }
                _bindTreeListDtos.Add(itemData);
            }
        }

        /// <summary>
        /// Unhooks the button handlers attached in the constructor.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            btnOK.Click -= BtnOK_Click;
            btnCancel.Click -= BtnCancel_Click;

            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Rebuilds the item list from scratch, so unchecked nodes and group nodes whose
        /// IsPropertyNode is false are dropped from the saved setting. The dialog closes with OK
        /// only after saving.
        /// </summary>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            if (!DataValid()) return;
            _fileOutputSetting.DecimalPlaceNumber = (int)spnDecimalPlaceNumber.Value;
            _fileOutputSetting.ExecuteOutput = ckbExecuteOutput.Checked;
            _fileOutputSetting.SaveFilePerSN = chkSaveFilePerSN.Checked;
            _fileOutputSetting.SettingItems.Clear();
            foreach (var dto in _bindTreeListDtos.Where(x => x.ExecuteOutput && x.IsPropertyNode))
            {
                var settingItem = new FileOutputSettingItem
                {
                    PropertyName = dto.Id,
                    Title = dto.Title,
                    ExecuteOutput = dto.ExecuteOutput,
                    Sequence = dto.Sequence
                };

                _fileOutputSetting.SettingItems.Add(settingItem);
            }
            ProjectManager.CurrentProject.SaveSetting(ProjectSettingType.FileOutputSetting, _fileOutputSetting);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Acts on the focused node, or on the first root when none is focused; an empty tree does
        /// nothing.
        /// </summary>
        private void btnCollapse_Click(object sender, EventArgs e)
        {
            if (treeList.Nodes.Count <= 0) return;
            (treeList.FocusedNode ?? treeList.Nodes[0]).Expanded = false;
        }

        private void btnExpand_Click(object sender, EventArgs e)
        {
            if (treeList.Nodes.Count <= 0) return;
            (treeList.FocusedNode ?? treeList.Nodes[0]).ExpandAll();
        }

        /// <summary>
        /// Copies the new check state into the DTO of the checked node and of every descendant.
        /// </summary>
        private void treeList_AfterCheckNode(object sender, NodeEventArgs e)
        {
            SetSubNodeDataCheckState(e.Node, true);
        }

        /// <summary>
        /// Only the first level is expanded. Check boxes are then set from the DTOs, since no
        /// column is bound to ExecuteOutput.
        /// </summary>
        private void BindTreeList()
        {
            treeList.DataSource = _bindTreeListDtos;
            treeList.RefreshDataSource();
            treeList.ExpandToLevel(1);
            InitTreeListCheckState();
        }

        private void InitTreeListCheckState()
        {
            foreach (TreeListNode node in treeList.Nodes)
            {
                SetSubNodeChecked(node, true);
            }
            treeList.Refresh();
        }

        /// <summary>
        /// Depth-first search that returns true when any descendant of pid, at any depth, has
        /// ExecuteOutput set.
        /// </summary>
        private bool HasChildrenChecked(string pid)
        {
            foreach (var dto in _bindTreeListDtos.Where(x => x.ParentId == pid))
            {
                if (dto.ExecuteOutput) return true;
                if (HasChildrenChecked(dto.Id)) return true;
            }
            return false;
        }

        /// <summary>
        /// A node with a checked descendant shows as indeterminate, and its own ExecuteOutput
        /// overrides that to checked; otherwise its state is left as it is.
        /// </summary>
        private void SetNodeCheck(TreeListNode node)
        {
            if (treeList.GetDataRecordByNode(node) is FileOutputSettingItemDto dto)
            {
                if (HasChildrenChecked(dto.Id))
                {
                    node.CheckState = CheckState.Indeterminate;
                }

                if (dto.ExecuteOutput)
                {
                    node.CheckState = CheckState.Checked;
                }
            }
        }

        /// <summary>
        /// Only the top call sets the node itself. Recursive calls pass false because the loop has
        /// already set each child before descending into it.
        /// </summary>
        private void SetSubNodeChecked(TreeListNode parentNode, bool isRoot = false)
        {
            if (parentNode == null)
            {
                return;
            }
            if (isRoot)
            {
                SetNodeCheck(parentNode);
            }
            if (parentNode.Nodes.Count == 0)
            {
                return;
            }
            foreach (TreeListNode tn in parentNode.Nodes)
            {
                SetNodeCheck(tn);
                SetSubNodeChecked(tn);
            }
        }

        /// <summary>
        /// Only property nodes hold data, and an indeterminate state counts as unchecked. A newly
        /// checked node takes the lowest free sequence, while an unchecked one drops to 0.
        /// </summary>
        private void SetNodeData(TreeListNode node)
        {
            var itemData = treeList.GetDataRecordByNode(node) as FileOutputSettingItemDto;
            if (itemData != null && itemData.IsPropertyNode)
            {
                itemData.ExecuteOutput = node.CheckState == CheckState.Checked;
                itemData.Sequence = itemData.ExecuteOutput ? GetNextSequence() : 0;
                treeList.RefreshNode(node);
            }
        }

        private void SetSubNodeDataCheckState(TreeListNode parentNode, bool isRoot = false)
        {
            if (parentNode == null)
            {
                return;
            }
            if (isRoot)
            {
                SetNodeData(parentNode);
            }
            if (parentNode.Nodes.Count == 0)
            {
                return;
            }
            foreach (TreeListNode tn in parentNode.Nodes)
            {
                SetNodeData(tn);
                SetSubNodeDataCheckState(tn);
            }
        }

        private bool DataValid()
        {
            return true;
        }

        /// <summary>
        /// Returns the smallest value from 1 to the list count that no DTO uses, or the count when
        /// all are taken. Example: with sequences 1, 2 and 4 among five DTOs, the result is 3. The
        /// caller's own old sequence still counts as used.
        /// </summary>
        private int GetNextSequence()
        {
            var result = _bindTreeListDtos.Count;
            for (int i = 1; i <= _bindTreeListDtos.Count; i++)
            {
                var flag = _bindTreeListDtos.FirstOrDefault(x => x.Sequence == i) == null;
                if (flag)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Title and Sequence can be edited only on property nodes; editing is cancelled on group
        /// nodes.
        /// </summary>
        private void treeList_ShowingEditor(object sender, CancelEventArgs e)
        {
            var node = treeList.FocusedNode;
            if (node == null)
            {
                return;
            }

            if ((treeList.GetDataRecordByNode(node) as FileOutputSettingItemDto) is FileOutputSettingItemDto dto && (!dto.IsPropertyNode))
            {
                e.Cancel = true;
            }
        }
    }
}
