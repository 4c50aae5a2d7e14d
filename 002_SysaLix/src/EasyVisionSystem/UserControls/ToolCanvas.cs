using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SharpDX.Direct2D1;
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.CreationTools;
using SysaLix.EasyCanvas.Objects;
using SysaLix.EasyVisionSystem.AppCode;
using SysaLix.EasyVisionSystem.Notification;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSLib.Canvas.Tools;
using SysaLix.EVSLib.Settings;
using static SysaLix.EVSLib.Common.SystemEnums;

namespace SysaLix.EasyVisionSystem.UserControls
{
    /// <summary>
    /// The canvas of the tool editor, in a scrollable host with the right-click menu (load image,
    /// zoom to fit, redraw). It shows the source image (a loaded image, else the tool's reference
    /// image) with the tool's ROIs, its preprocessed preview, or after a run the tool's image with
    /// its output shapes; it draws, moves and selects ROIs and picks colours for the editor's
    /// panels through the notification centre.
    /// </summary>
    public class ToolCanvas : XtraUserControl
    {
        private readonly IAlgorithmTool _algorithmTool;
        private readonly LorvilorScrollableControl _scrollableHost = new LorvilorScrollableControl { Dock = DockStyle.Fill };
        private readonly CanvasBase _canvas = new CanvasBase { Dock = DockStyle.Fill };
        private readonly RectObjectCreator _roiCreator = new RectObjectCreator();
        private readonly PointPicker _pointPicker = new PointPicker();
        private List<EventSubscribeResponse> _eventSubcribes = new List<EventSubscribeResponse>();
        private IImage _localImage;
        private Bitmap _previewImage;
        private ImageProcessStateEnum _imageState = ImageProcessStateEnum.BaseImageOnly;
        private CanvasToolInfo _drawingToolInfo;
        private IColorPickUpInfo _pickingColorInfo;

        public ToolCanvas(IAlgorithmTool algorithmTool)
        {
            _algorithmTool = algorithmTool;
            _canvas.AddTool(_roiCreator);
            _canvas.AddTool(_pointPicker);
            _scrollableHost.Controls.Add(_canvas);
            _scrollableHost.BarLoadImageButtonVisible = true;
            _scrollableHost.BarRedrawButtonVisible = true;
            Controls.Add(_scrollableHost);

            _scrollableHost.LoadLocalImageHandler += OnLoadLocalImage;
            _scrollableHost.ZoomFitImageHandler += (s, e) => AutoFitImage();
            _scrollableHost.RedrawRoiHandler += OnRedrawRoi;
            _canvas.MouseDown += (s, e) => _scrollableHost.MouseDownPoint = e.Location;
            _canvas.MouseUp += (s, e) => _scrollableHost.ShowPopMenu(e);
            _canvas.MouseMove += OnCanvasMouseMove;
            _canvas.ObjectCreated += OnRoiObjectCreated;
            _canvas.ObjectChanged += OnRoiObjectChanged;
            _canvas.SelectedObjectChanged += OnRoiObjectSelected;
            _pointPicker.PointPicked += OnColorPointPicked;
            _pointPicker.Canceled += (s, e) => _canvas.SetCurrentTool(null);

            EventNotificationCenter.Subcribe<RoiToolDrawBeginEventNotificationData>(OnRoiToolDrawBegin, ref _eventSubcribes, true);
            EventNotificationCenter.Subcribe<RoiToolDrawCancelEventNotificationData>(OnRoiToolDrawCancel, ref _eventSubcribes, true);
            EventNotificationCenter.Subcribe<RoiDataPropertiesChangeEventNotificationData>(OnRoiDataPropertiesChange, ref _eventSubcribes, true);
            EventNotificationCenter.Subcribe<ColorPickEventNotificationData>(OnColorPick, ref _eventSubcribes, true);
            EventNotificationCenter.Subcribe<PreprocessorPreviewNotification>(OnPreprocessorPreview, ref _eventSubcribes, true);
        }

        /// <summary>The colour of the mask ROIs.</summary>
        public Color Color4MaskRegion { get; set; } = Color.Purple;

        /// <summary>True while the source is the tool's reference image (no image was loaded).</summary>
        public bool IsRefrenceImageRunMode => _localImage == null;

        private Bitmap SourceBitmap => (_localImage?.DisplayImage) ?? (_algorithmTool?.DetectionReferenceImage?.DisplayImage as Bitmap);

        public void AutoFitImage()
        {
            _canvas.ZoomFit();
        }

        /// <summary>Shows the image of the current state with the tool's ROIs (and, after a run, its outputs).</summary>
        public void RefreshCanvasImage()
        {
            _canvas.Image = _imageState == ImageProcessStateEnum.Executed
                ? _algorithmTool.PreprocessedImage ?? _algorithmTool.Image ?? SourceBitmap
                : _previewImage ?? SourceBitmap;
            RefreshRoiObjects();
        }

        /// <summary>Executed shows the run's image and outputs; the other states the source image.</summary>
        public void ChangeImageState(ImageProcessStateEnum imageState, bool clearPreview = false)
        {
            _imageState = imageState;
            if (clearPreview)
            {
                _previewImage?.Dispose();
                _previewImage = null;
            }
            RefreshCanvasImage();
        }

        /// <summary>The reference image changed: a loaded image gives way to it and the ROIs are shown on it.</summary>
        public void RefreshSearchRectRoiData(Image referenceImage)
        {
            _localImage?.Dispose();
            _localImage = null;
            RefreshCanvasImage();
        }

        /// <summary>A copy of the source image for one run.</summary>
        public OperationResult<IImage> FetchCurrentSourceBitmap()
        {
            if (_localImage?.Is3DImage == true)
                return new OperationResult<IImage> { Success = true, Data = _localImage };
            var source = SourceBitmap;
            if (source == null)
                return new OperationResult<IImage> { Success = false, Message = "没有可检测的图像，请先加载图像或设置基准图像" };
            return new OperationResult<IImage> { Success = true, Data = new BaseImage("", _algorithmTool.CcdIndex, 0, 0L, new Bitmap(source)) };
        }

        /// <summary>The source image as the ROI manager traces it.</summary>
        public Bitmap GetCanvasImage()
        {
            return SourceBitmap;
        }

        /// <summary>The shown image with its ROIs and outputs, fitted into size; false without an image.</summary>
        public bool TryGetCanvasBitmap(Size size, out Image image)
        {
            image = null;
            var shown = _canvas.Image;
            if (shown == null || size.Width <= 0 || size.Height <= 0)
                return false;
            var bitmap = new Bitmap(size.Width, size.Height);
            var viewPort = new ViewPort { Scale = Math.Min((float)size.Width / shown.Width, (float)size.Height / shown.Height) };
            using (var g = Graphics.FromImage(bitmap))
            using (var factory = new Factory())
            using (var renderTarget = new RenderTarget(factory, g))
            {
                g.TranslateTransform((size.Width - shown.Width * viewPort.Scale) / 2, (size.Height - shown.Height * viewPort.Scale) / 2);
                g.InterpolationMode = InterpolationMode.Bilinear;
                g.DrawImage(shown, 0, 0, shown.Width * viewPort.Scale, shown.Height * viewPort.Scale);
                var context = new PaintContext(renderTarget, viewPort);
                foreach (var roiObject in AllObjects())
                {
                    roiObject.ViewPort = viewPort;
                    roiObject.Paint(context);
                    roiObject.ViewPort = _canvas.ViewPort;
                }
            }
            image = bitmap;
            return true;
        }

        private IEnumerable<RoiObject> AllObjects()
        {
            return new[] { RoiCanvasConst.RoiSearchLayerName, RoiCanvasConst.RoiMainLayerName, RoiCanvasConst.RoiShieldLayerName, RoiCanvasConst.RoiResultLayerName }
                .SelectMany(x => _canvas.GetLayer(x).Objects);
        }

        private static string LayerOf(CanvasToolMode roiMode)
        {
            return roiMode == CanvasToolMode.Mask ? RoiCanvasConst.RoiShieldLayerName
                : roiMode == CanvasToolMode.Search ? RoiCanvasConst.RoiSearchLayerName
                : RoiCanvasConst.RoiMainLayerName;
        }

        /// <summary>Rebuilds the ROI objects from the tool's regions, and after a run its output shapes.</summary>
        private void RefreshRoiObjects()
        {
            _canvas.Select(null);
            foreach (var roiObject in AllObjects().ToList())
            {
                _canvas.RemoveObject(roiObject);
                roiObject.Dispose();
            }
            if (!(_algorithmTool is ICanvasToolRequired toolRequired))
                return;
            foreach (var canvasToolInfo in toolRequired.CanvasTools.Where(x => x.RoiMode != CanvasToolMode.ReferenceImageRun))
            {
                var roiObject = canvasToolInfo.RoiData.CreateDetectRoiObject(canvasToolInfo.CanvasToolType, canvasToolInfo.Id, !canvasToolInfo.CanMove);
                if (roiObject == null)
                    continue;
                roiObject.Color = canvasToolInfo.RoiMode == CanvasToolMode.Mask ? Color4MaskRegion : AppSetting.Instance.Color4ROI;
                _canvas.AddObject(LayerOf(canvasToolInfo.RoiMode), roiObject);
            }
            if (_imageState == ImageProcessStateEnum.Executed)
            {
                foreach (var roiObject in new[] { _algorithmTool }.CreateOutputRoiObjects())
                {
                    roiObject.Disable = true;
                    _canvas.AddObject(RoiCanvasConst.RoiResultLayerName, roiObject);
                }
            }
        }

        private CanvasToolInfo FindCanvasToolInfo(object id)
        {
            return (_algorithmTool as ICanvasToolRequired)?.CanvasTools.FirstOrDefault(x => Equals(x.Id, id));
        }

        /// <summary>The changed ROI is drawn again and selected, so that the menu can redraw it.</summary>
        private void OnRoiDataPropertiesChange(RoiDataPropertiesChangeEventNotificationData eventData)
        {
            RefreshRoiObjects();
            _canvas.Select(AllObjects().FirstOrDefault(x => Equals(x.Tag, eventData.CanvasToolInfo?.Id) && !x.Disable));
        }

        private void OnLoadLocalImage(object sender, LoadLocalImageEventArgs e)
        {
            var image = e.Images?.FirstOrDefault(x => x?.DisplayImage != null);
            if (image == null)
                return;
            _localImage?.Dispose();
            _localImage = image;
            ChangeImageState(ImageProcessStateEnum.BaseImageOnly, true);
            AutoFitImage();
        }

        private void OnRedrawRoi(object sender, RedrawRoiEventArgs e)
        {
            var canvasToolInfo = FindCanvasToolInfo(e.RoiId);
            if (e.IsDrawing && canvasToolInfo != null)
                BeginDraw(canvasToolInfo);
            else
                EndDraw();
        }

        private void OnRoiToolDrawBegin(RoiToolDrawBeginEventNotificationData eventData)
        {
            if (eventData.AlgorithmTool == _algorithmTool && eventData.NewToolInfo != null)
                BeginDraw(eventData.NewToolInfo);
        }

        private void OnRoiToolDrawCancel(RoiToolDrawCancelEventNotificationData eventData)
        {
            if (eventData.AlgorithmTool == _algorithmTool)
                EndDraw();
        }

        /// <summary>The next drag on the canvas gives the region's box (a click its seed point).</summary>
        private void BeginDraw(CanvasToolInfo canvasToolInfo)
        {
            _drawingToolInfo = canvasToolInfo;
            _canvas.CurrentLayerName = RoiCanvasConst.RoiDynamicLayerName;
            _canvas.SetCurrentTool(_roiCreator.Name);
        }

        private void EndDraw()
        {
            _drawingToolInfo = null;
            _canvas.SetCurrentTool(null);
            _scrollableHost.IsRedrawingRoi = false;
            _scrollableHost.SetRedrawButtonState();
        }

        private void OnRoiObjectCreated(object sender, EventArgs<RoiObject> e)
        {
            _canvas.RemoveObject(e.Value);
            var canvasToolInfo = _drawingToolInfo;
            var created = (RectObject)e.Value;
            var box = new RectangleF(created.Location.X - created.Width / 2, created.Location.Y - created.Height / 2, created.Width, created.Height);
            e.Value.Dispose();
            EndDraw();
            if (canvasToolInfo?.RoiData == null)
                return;
            var roiData = canvasToolInfo.RoiData;
            roiData.Location = new PointF(box.X + box.Width / 2, box.Y + box.Height / 2);
            if (roiData is RoiData sizedRoi && canvasToolInfo.CanvasToolType != CanvasToolType.ConnectedArea)
            {
                sizedRoi.Width = box.Width;
                sizedRoi.Height = box.Height;
            }
            if (roiData is SetRingRoi ringRoi)
                ringRoi.InnerRadius = ringRoi.OuterRadius / 2;
            if (roiData is SetPolygonRoi polygonRoi && canvasToolInfo.CanvasToolType != CanvasToolType.ConnectedArea)
                polygonRoi.Points = new[] { box.Location, new PointF(box.Right, box.Top), new PointF(box.Right, box.Bottom), new PointF(box.Left, box.Bottom) };
            EventNotificationCenter.Publish(new RoiToolDrawFinishedEventNotificationData { AlgorithmTool = _algorithmTool, CanvasToolInfo = canvasToolInfo });
            RefreshRoiObjects();
        }

        private void OnRoiObjectChanged(object sender, EventArgs<RoiObject> e)
        {
            var canvasToolInfo = FindCanvasToolInfo(e.Value.Tag);
            if (canvasToolInfo?.RoiData == null)
                return;
            UiExtentions.SetToolRoiObjectProperty(canvasToolInfo.RoiData, e.Value);
            EventNotificationCenter.Publish(new CanvasRoiPropertiesChangeEventNotificationData { CanvasToolInfo = canvasToolInfo });
        }

        private void OnRoiObjectSelected(object sender, EventArgs<RoiObject> e)
        {
            var canvasToolInfo = FindCanvasToolInfo(e.Value?.Tag);
            _scrollableHost.FocusedRoiToolId = canvasToolInfo?.Id;
            EventNotificationCenter.Publish(new RoiToolSelectedEventNotificationData { RoiToolInfo = canvasToolInfo });
        }

        private void OnCanvasMouseMove(object sender, MouseEventArgs e)
        {
            if (!(_canvas.Image is Bitmap bitmap))
                return;
            var point = _canvas.ViewPort.ToRealPoint(e.Location);
            if (point.X < 0 || point.Y < 0 || point.X >= bitmap.Width || point.Y >= bitmap.Height)
                return;
            EventNotificationCenter.Publish(new PointColorEventNotificationData
            {
                Point = point,
                PointColor = bitmap.GetPixel((int)point.X, (int)point.Y),
                ColorPixelFormat = bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format8bppIndexed
                    ? System.Drawing.Imaging.PixelFormat.Format8bppIndexed : System.Drawing.Imaging.PixelFormat.Format24bppRgb
            });
        }

        /// <summary>BeginPickColor waits for a click on the image; a changed setting keeps the picked colour.</summary>
        private void OnColorPick(ColorPickEventNotificationData eventData)
        {
            if (eventData.AlgorithmTool != _algorithmTool || eventData.ColorPickInfo == null)
                return;
            if (eventData.EventType == ColorPickEventType.BeginPickColor)
            {
                _pickingColorInfo = eventData.ColorPickInfo;
                _canvas.SetCurrentTool(_pointPicker.Name);
                return;
            }
            eventData.ColorPickInfo.PickUpPointRGB = _algorithmTool.ColorPickUpInfo?.PickUpPointRGB ?? Color.Empty;
            _algorithmTool.ColorPickUpInfo = eventData.ColorPickInfo;
        }

        private void OnColorPointPicked(object sender, EventArgs<PointF> e)
        {
            _canvas.SetCurrentTool(null);
            var colorPickInfo = _pickingColorInfo;
            _pickingColorInfo = null;
            var source = SourceBitmap;
            if (colorPickInfo == null || source == null || e.Value.X < 0 || e.Value.Y < 0 || e.Value.X >= source.Width || e.Value.Y >= source.Height)
                return;
            colorPickInfo.PickUpPointRGB = source.GetPixel((int)e.Value.X, (int)e.Value.Y);
            _algorithmTool.ColorPickUpInfo = colorPickInfo;
            EventNotificationCenter.Publish(new PickColorFinishedEventNotificationData { ColorPickInfo = colorPickInfo });
        }

        /// <summary>Shows the source image through the previewed preprocessors (an empty chain shows it as it is).</summary>
        private void OnPreprocessorPreview(PreprocessorPreviewNotification eventData)
        {
            var source = SourceBitmap;
            if (source == null || eventData.Preprocessors == null)
                return;
            var result = new PreprocessorChain { Processors = eventData.Preprocessors }.Run(new Bitmap(source), source, null);
            if (!result.Success)
            {
                XtraMessageBox.Show($"预处理失败：{result.Message}", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            _previewImage?.Dispose();
            _previewImage = result.Data;
            _imageState = ImageProcessStateEnum.BaseImageOnly;
            RefreshCanvasImage();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                EventNotificationCenter.UnSubscribe(_eventSubcribes.ToArray());
                _eventSubcribes.Clear();
                _localImage?.Dispose();
                _previewImage?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
