using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Common;

namespace SysaLix.EasyVisionSystem.UserControls
{
    public partial class LorvilorScrollableControl : XtraScrollableControl
    {
        private bool _barLoadImageButtonVisible;
        private bool _barZoomFitButtonVisible;
        private bool _barRedrawButtonVisible;
        private List<ImageComboBoxItem> _roiTypeImageComboBoxListItem;

        public event EventHandler<LoadLocalImageEventArgs> LoadLocalImageHandler;

        public event EventHandler ZoomFitImageHandler;

        public event EventHandler<RedrawRoiEventArgs> RedrawRoiHandler;

        /// <summary>
        /// 鼠标滚轮是否影响到滚动条
        /// </summary>
        [Description("鼠标滚轮事件是否自动触发滚动条位置偏移")]
        [Category("Custom Property")]
        public bool FireScrollBarChangedOnMouseWheel { get; set; } = true;

        public bool BarLoadImageButtonVisible
        {
            get => _barLoadImageButtonVisible;
            set
            {
                _barLoadImageButtonVisible = value;
                SetMenuButtonState(barBtnLoad, _barLoadImageButtonVisible);
            }
        }

        public bool BarZoomFitButtonVisible
        {
            get => _barZoomFitButtonVisible;
            set
            {
                _barZoomFitButtonVisible = value;
                SetMenuButtonState(barBtnZoomFit, _barZoomFitButtonVisible);
            }
        }

        public bool BarRedrawButtonVisible
        {
            get => _barRedrawButtonVisible;
            set
            {
                _barRedrawButtonVisible = value;
                SetMenuButtonState(barBtnRedraw, _barRedrawButtonVisible);
            }
        }

        public int CcdIndex { get; set; }

        public Point MouseDownPoint { get; set; } = Point.Empty;

        /// <summary>
        /// 当前被操作的ROI工具ID
        /// </summary>
        public string FocusedRoiToolId { get; set; }

        public bool IsRedrawingRoi { get; set; }

        public static string Dir4LoadingImage { get; set; }

        public LorvilorScrollableControl()
        {
            InitializeComponent();
            // In the designer only the generated layout is built, which keeps runtime setup out of
            // design mode.
            if (GetService(typeof(System.ComponentModel.Design.IDesignerHost)) != null ||
                System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime)
            {
                return;
            }

            InitializeMyComponent();
        }

        /// <summary>
        /// This overload performs runtime setup with no design-time check.
        /// </summary>
        public LorvilorScrollableControl(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            InitializeMyComponent();
        }

        private void InitializeMyComponent()
        {
            this.openFileDialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            this.openFileDialog.Filter = "图片文件(*.bmp;*.jpeg;*.jpg;*.png)|*.bmp;*.jpeg;*.jpg;*.png";
            this.openFileDialog.FilterIndex = 0;
            this.openFileDialog.RestoreDirectory = true;
            this.openFileDialog.CheckPathExists = true;
            this.openFileDialog.DefaultExt = "png";
            this.openFileDialog.Multiselect = true;
            this.openFileDialog.Title = "支持多选，可同时选择需要复检的图片和算法依赖的补正工具需要的图片";

            // Setting these through the properties also applies the menu visibility, so only
            // zoom-fit shows by default.
            this.BarZoomFitButtonVisible = true;
            this.BarLoadImageButtonVisible = false;
            this.BarRedrawButtonVisible = false;

            _roiTypeImageComboBoxListItem = new List<ImageComboBoxItem>();
            // The third argument is an index into imageRoiCollection, where 8 is rotate-rect and 7
            // is ring-o.
            _roiTypeImageComboBoxListItem.AddRange(new ImageComboBoxItem[]
            {
                new ImageComboBoxItem("矩形", CanvasToolType.Rectangle.ToString(), 0),
                new ImageComboBoxItem("旋转矩形", CanvasToolType.RotateRectangle.ToString(), 8),
                new ImageComboBoxItem("圆", CanvasToolType.Circle.ToString(), 1),
                new ImageComboBoxItem("椭圆", CanvasToolType.Ellipse.ToString(), 6),
                new ImageComboBoxItem("扇区", CanvasToolType.Sector.ToString(), 2),
                new ImageComboBoxItem("圆环", CanvasToolType.CircleAnnulus.ToString(), 7),
                new ImageComboBoxItem("多边形", CanvasToolType.Polygon.ToString(), 3),
            });
            this.cmbAddShieldRoi.Items.AddRange(_roiTypeImageComboBoxListItem);
            this.cmbAddShieldRoi.SmallImages = imageRoiCollection;
            // Showing every row avoids a scrollbar in the drop-down.
            this.cmbAddShieldRoi.DropDownRows = _roiTypeImageComboBoxListItem.Count;
        }

        /// <summary>
        /// When the property is false, the wheel is swallowed and the base scrolling never runs.
        /// </summary>
        protected override void OnMouseWheelCore(MouseEventArgs ev)
        {
            if (!FireScrollBarChangedOnMouseWheel)
                return;
            base.OnMouseWheelCore(ev);
        }

        private void SetMenuButtonState(BarButtonItem barButton, bool enabled)
        {
            barButton.Visibility = enabled ? BarItemVisibility.Always : BarItemVisibility.Never;
        }

        public void ShowPopMenu(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
            {
                return;
            }
            // The menu opens only when the right button is released within 10 pixels of
            // MouseDownPoint on both axes, so a right-drag does not pop it up. The host must set
            // MouseDownPoint on mouse-down.
            if (Math.Abs(e.Location.X - MouseDownPoint.X) < 10 &&
                Math.Abs(e.Location.Y - MouseDownPoint.Y) < 10)
            {
                this.canvasRightMenu.ShowPopup(MousePosition);
            }
        }

        public void SetRedrawButtonState()
        {
            if (IsRedrawingRoi)
            {
                barBtnRedraw.Caption = "取消绘制";
            }
            else
            {
                barBtnRedraw.Caption = "重新绘制";
                // Leaving redraw mode forgets the focused tool, so the next redraw needs a fresh
                // selection.
                FocusedRoiToolId = null;
            }
        }

        private void BarBtnLoad_ItemClick(object sender, ItemClickEventArgs e)
        {
            try
            {
                // The load is skipped when nobody listens for the loaded images.
                if (LoadLocalImageHandler == null)
                {
                    return;
                }
                if (Dir4LoadingImage != null)
                {
                    this.openFileDialog.InitialDirectory = Dir4LoadingImage;
                }
                if (this.openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Remembered for the next load so the dialog reopens in the folder last used;
                    // it is static, so every instance shares it. Taking the text before the last
                    // backslash of "C:\img\a.png" gives "C:\img".
                    Dir4LoadingImage = this.openFileDialog.FileNames[0].Substring(0, this.openFileDialog.FileNames[0].LastIndexOf("\\"));
                    LoadLocalImageEventArgs eventArgs = new LoadLocalImageEventArgs();
                    var filenames = openFileDialog.FileNames;
                    var images = new List<IImage>();
                    foreach (var filename in filenames)
                    {
                        if (!File.Exists(filename))
                        {
                            XtraMessageBox.Show("选择的图像文件不存在，请检查!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            // A missing file stops the whole load, and images collected so far are
                            // not raised.
                            return;
                        }
                        bool isHighImage = false;
                        var image = new BaseImage("", 0, 0, 0L, (Bitmap)null);
                        var fileNameWithoutExt = Path.GetFileNameWithoutExtension(filename);
                        // A name like "12#1-2" splits into sequence 12, CCD index 1 and camera
                        // config index 2. Any other shape leaves these at the values given by the
                        // BaseImage constructor.
                        string[] items = fileNameWithoutExt.Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
                        if (items.Length == 2)
                        {
                            image.Sequence = items[0].ParseLong();
                            var items2 = items[1].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                            if (items2.Length == 2)
                            {
                                image.CCDIndex = items2[0].ParseInt();
                                image.CameraConfigIndex = items2[1].ParseInt();
                            }
                        }
                        // A file whose name ends in "-3D" is the height image and is paired with
                        // the same name without the suffix and with the same extension. So
                        // "12#1-2-3D.png" pairs with "12#1-2.png", and the "#" split above then
                        // reads "1-2-3D", which has three parts, so the CCD fields are not set.
                        var postFix = "-3D";
                        if (fileNameWithoutExt.EndsWith(postFix))
                        {
                            isHighImage = true;
                            image.Image3D = new Image3D();
                            var raw2DImagePath = Path.Combine(Path.GetDirectoryName(filename), fileNameWithoutExt.Substring(0, fileNameWithoutExt.Length - postFix.Length) + Path.GetExtension(filename));
                            image.Image3D.Raw2DImage = ImageUtility.LoadBitmapFromFile(raw2DImagePath);
                            image.Image3D.Z3DImage = Image3DHelper.Load3DImage(filename);
                        }
                        else
                        {
                            // For a plain 2D file, an existing "-3D" sibling turns it into a 3D
                            // pair. If both files are selected, two images are produced, one from
                            // each side.
                            var z3dImagePath = Path.Combine(Path.GetDirectoryName(filename), fileNameWithoutExt + postFix + Path.GetExtension(filename));
                            if (File.Exists(z3dImagePath))
                            {
                                isHighImage = true;
                                image.Image3D = new Image3D();
                                image.Image3D.Raw2DImage = ImageUtility.LoadBitmapFromFile(filename);
                                image.Image3D.Z3DImage = Image3DHelper.Load3DImage(z3dImagePath);
                            }
                        }
                        // Only a plain 2D image goes into BitmapImage; a 3D pair carries its
                        // pixels in Image3D only.
                        if (!isHighImage)
                        {
                            //读取本地图像
                            image.BitmapImage = ImageUtility.LoadBitmapFromFile(filename);
                            if (image.BitmapImage != null)
                            {
                                image.BitmapImage.Tag = fileNameWithoutExt;
                            }
                            else
                                XtraMessageBox.Show("加载本地图像出错 " + filename + "，可能不支持此文件格式", "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        images.Add(image);
                    }
                    eventArgs.Images = images;
                    OnLoadLocalImageHandler(eventArgs);
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show("加载本地图像出错:" + ex.Message + "!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void BarBtnZoomFit_ItemClick(object sender, ItemClickEventArgs e)
        {
            OnZoomFitImageHandler();
        }

        private void BarBtnRedraw_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(FocusedRoiToolId))
            {
                XtraMessageBox.Show("当前没有需要重绘的ROI，请先选择", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // The flag flips before the event is built, so IsDrawing is true when a redraw starts
            // and false when it is cancelled.
            IsRedrawingRoi = !IsRedrawingRoi;
            RedrawRoiEventArgs eventArgs = new RedrawRoiEventArgs()
            {
                RoiId = FocusedRoiToolId,
                IsDrawing = IsRedrawingRoi
            };
            // Updating the caption before raising the event also clears FocusedRoiToolId on
            // cancel; the event args already hold the id.
            SetRedrawButtonState();
            OnRedrawRoiHandler(eventArgs);
        }

        protected virtual void OnLoadLocalImageHandler(LoadLocalImageEventArgs e)
        {
            LoadLocalImageHandler?.Invoke(this, e);
        }

        protected virtual void OnZoomFitImageHandler()
        {
            ZoomFitImageHandler?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnRedrawRoiHandler(RedrawRoiEventArgs args)
        {
            RedrawRoiHandler?.Invoke(this, args);
        }
    }
}
