/*
 * Lets the user pick an algorithm tool from two galleries. The top gallery lists visible
 * categories that have at least one visible tool. The bottom gallery holds one hidden group per
 * category, and clicking a category reveals only its group. Clicking a tool looks up its info by
 * code from the plugin factory and shows its name and description in the side panel. A
 * double-click also triggers OK, which closes with DialogResult.OK only once a tool is set;
 * callers then read AddAlgorithmToolInfo.
 */
using DevExpress.Skins;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraEditors;
using SysaLix.AppUtils;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Plugin;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    public partial class FrmSelectAlgorithmTool : RibbonForm
    {
        /// <summary>
        /// Bottom-gallery group shown for the last clicked category; tool clicks read their checked
        /// item from it. Null until a category has been clicked.
        /// </summary>
        private GalleryItemGroup _selectedGalleryItemGroup;
        /// <summary>
        /// Result of the dialog, set by tool clicks and double-clicks. BtnOK_Click refuses to close
        /// while it is null.
        /// </summary>
        public AlgorithmToolInfo AddAlgorithmToolInfo { get; private set; }

        public FrmSelectAlgorithmTool()
        {
            InitializeComponent();
            InitMyComponent();
        }

        private void InitMyComponent()
        {
            groupMainContainer.MouseDown += (sender, args) => WinFormUtil.DragMoveEventHandler(Handle, args);
            btnOK.Click += BtnOK_Click;
            btnCancel.Click += BtnCancel_Click;
            galleryTop.Gallery.ItemClick += Gallery_ItemClick;
            // Both galleries share one click handler, which tells them apart by the Gallery.Tag
            // values "Categorys" and "Tools" set in the designer.
            galleryBottom.Gallery.ItemClick += Gallery_ItemClick;
            galleryBottom.Gallery.ItemDoubleClick += Gallery_ItemDoubleClick;
        }

        private void InitData()
        {
            var galleryGroup = new GalleryItemGroup
            {
                Caption = "工具类别"
            };

            galleryTop.Gallery.Groups.Add(galleryGroup);

            // Categories without any visible tool are skipped, so they get neither a top item nor
            // a bottom group. The top item and the bottom group both carry category.Code in Tag,
            // which is how a category click finds its group.
            foreach (var category in AlgorithmCategoryMgr.Default.GetCategories().Where(x => x.Visible).OrderBy(y => y.Sequence))
            {
                var toolInfos = PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>().GetAlgorithmToolInfosByCategory(category.Code).
                    Where(x => x.Visible).OrderBy(x => x.Sequence);
                if (!toolInfos.Any())
                {
                    continue;
                }
                // The icon path is not used by GetToolImage; a null icon falls back to the
                // built-in logo.
                var galleryItem = new GalleryItem(GetToolImage(category.IconPath, category.Icon), category.Name, null);
                galleryItem.Hint = category.Name;
                galleryItem.Tag = category.Code;
                galleryGroup.Items.Add(galleryItem);

                var groupBottom = new GalleryItemGroup();
                groupBottom.Caption = category.Name;
                groupBottom.Tag = category.Code;
                // Stays hidden until its category is clicked in the top gallery.
                groupBottom.Visible = false;
                galleryBottom.Gallery.Groups.Add(groupBottom);

                foreach (var toolInfo in toolInfos)
                {
                    var item = new GalleryItem(GetToolImage(toolInfo.Code, toolInfo.Icon), toolInfo.Name, null);
                    item.Hint = toolInfo.Name;
                    item.Tag = toolInfo.Code;
                    groupBottom.Items.Add(item);
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Runs before base.OnLoad, so the galleries are already filled when Load event
            // handlers run.
            InitData();
            base.OnLoad(e);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Removes the handlers attached in InitMyComponent.
            btnOK.Click -= BtnOK_Click;
            btnCancel.Click -= BtnCancel_Click;
            galleryTop.Gallery.ItemClick -= Gallery_ItemClick;
            galleryBottom.Gallery.ItemClick -= Gallery_ItemClick;
            galleryBottom.Gallery.ItemDoubleClick -= Gallery_ItemDoubleClick;
            base.OnHandleDestroyed(e);
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            // Nothing has been chosen yet, so the dialog stays open and asks the user to select a
            // tool.
            if (AddAlgorithmToolInfo == null)
            {
                XtraMessageBox.Show("请选择要添加的算法工具!");
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Gallery_ItemDoubleClick(object sender, GalleryItemClickEventArgs e)
        {
            // Looks the tool up by code among all factory tool infos. If no code matches, the
            // result is null, SetToolTipInfo does nothing and the OK click below shows the
            // selection message.
            AddAlgorithmToolInfo = PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>()
                    .AlgorithmToolInfos
                    .FirstOrDefault(x => x.Code == e.Item.Tag.ToString());
            SetToolTipInfo(AddAlgorithmToolInfo);

            btnOK.PerformClick();
        }

        private void Gallery_ItemClick(object sender, GalleryItemClickEventArgs e)
        {
            if (!(sender is GalleryControlGallery gallery))
            {
                return;
            }

            if (gallery.Tag?.ToString() == "Categorys")
            {
                // The top gallery uses SingleCheck mode, so at most one item is checked.
                var item = galleryTop.Gallery.GetCheckedItems()?.FirstOrDefault();
                if (item == null)
                {
                    return;
                }
                var category = AlgorithmCategoryMgr.Default.Get(item.Tag.ToString());
                if (category != null)
                {
                    // Shows only the group whose Tag equals the category code and hides every
                    // other group.
                    foreach (GalleryItemGroup gInstance in galleryBottom.Gallery.Groups)
                    {
                        gInstance.Visible = gInstance.Tag.ToString() == category.Code;
                        if (gInstance.Visible)
                        {
                            _selectedGalleryItemGroup = gInstance;
                        }
                    }
                    SetToolCategoryTipInfo(category);
                }
            }
            else if (gallery.Tag?.ToString() == "Tools")
            {
                var checkedItems = _selectedGalleryItemGroup?.GetCheckedItems();
                var selectedItem = checkedItems.Count > 0
                    ? (checkedItems?.FirstOrDefault() ?? _selectedGalleryItemGroup?.Items[0])
                    : null;
                if (selectedItem == null)
                {
                    // With nothing checked in the current group, the side panel returns to its
                    // placeholder texts.
                    ClearToolTipInfo();
                    return;
                }

                AddAlgorithmToolInfo = PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>()
                    .AlgorithmToolInfos
                    .FirstOrDefault(x => x.Code == selectedItem.Tag.ToString());
                SetToolTipInfo(AddAlgorithmToolInfo);
            }
        }

        private Image GetToolImage(string iconPath, Image defaultImage = null)
        {
            return defaultImage ?? EVSFormLib.Properties.Resources.lorvilor_logo;
        }

        private void ClearToolTipInfo()
        {
            // Hides the demo group and restores the placeholder texts the designer sets.
            layoutGroupDemo.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            labelToolName.Text = "算法工具名称";
            txtToolDesc.Text = "算法工具描述信息";
            labelDemoName.Text = "算法工具案例图片说明";
        }

        private void SetToolTipInfo(AlgorithmToolInfo input)
        {
            if (input == null)
            {
                return;
            }
            // Tool info shows the demo group, while category info below hides it; the demo label
            // reuses the tool name.
            layoutGroupDemo.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;
            labelToolName.Text = input.Name;
            txtToolDesc.Text = input.Description;
            labelDemoName.Text = input.Name;
        }

        private void SetToolCategoryTipInfo(AlgorithmCategory input)
        {
            if (input == null)
            {
                return;
            }
            layoutGroupDemo.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
            labelToolName.Text = input.Name;
            txtToolDesc.Text = input.Description;
        }
    }
}
