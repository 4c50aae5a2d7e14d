/*
 * Each mouse event goes first to the current tool, and a handler that returns true skips the
 * canvas's own selection and drag logic for that event; key events go only to the tool.
 * OnMouseDown sets either _dragHandle or _dragObject, OnMouseMove applies the drag, and OnMouseUp
 * clears both and raises ObjectChanged. Every object shares the one _viewPort, where a view point
 * equals the image point times Scale plus Offset. Painting goes image, visible layers' objects in
 * list order, the selected object's handles, then the tool if it paints; hit tests search that
 * order backwards, so the topmost object wins.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using SharpDX.Direct2D1;
using SysaLix.EasyCanvas.Elements;

namespace SysaLix.EasyCanvas
{
    /// <summary>
    /// The image canvas: shows Image zoomed (ViewPort.Scale) and panned, paints the objects of its layers
    /// with the handles of the selected one, and runs the current tool. Without a tool that takes
    /// the event, a click selects the object under the mouse, a drag moves it or its handle, and
    /// the wheel zooms about the mouse.
    /// </summary>
    public class CanvasBase : UserControl
    {
        /// <summary>Half the side of a drawn handle, in view pixels; a click this near takes it.</summary>
        private const float HandleSize = 4f;

        /// <summary>The zoom factor of one wheel step.</summary>
        private const float WheelZoom = 1.25f;

        /// <summary>
        /// Offset is in view pixels and Scale multiplies image coordinates; the same instance is
        /// handed to every object and exposed to tools through ViewPort.
        /// </summary>
        private readonly ViewPort _viewPort = new ViewPort();
        /// <summary>
        /// Kept in creation order; painting and hit testing both follow this order.
        /// </summary>
        private readonly List<CanvasLayer> _layers = new List<CanvasLayer>();
        /// <summary>
        /// Keyed by tool Name, so adding a second tool with the same Name replaces the first.
        /// </summary>
        private readonly Dictionary<string, ToolBase> _tools = new Dictionary<string, ToolBase>();
        private Image _image;
        private ToolBase _currentTool;
        /// <summary>
        /// Set from a mouse down on a handle until mouse up; _dragStart holds that mouse-down view
        /// point so the handle's Offset is the total movement.
        /// </summary>
        private PointHandle _dragHandle;
        private PointF _dragStart;
        /// <summary>
        /// Set while a whole object is dragged; _lastRealPoint is the image point of the previous
        /// mouse event, so each move adds only the latest step.
        /// </summary>
        private RoiObject _dragObject;
        private PointF _lastRealPoint;

        public CanvasBase()
        {
            DoubleBuffered = true;
            BackColor = Color.FromArgb(64, 64, 64);
            // The pan tool is only registered here; it becomes current only through SetCurrentTool
            // with its name.
            AddTool(new PanTool());
        }

        public IViewPort ViewPort => _viewPort;

        public Image Image
        {
            get => _image;
            set
            {
                // Only repaints: the zoom and offset stay as they were, so ZoomFit has to be
                // called to fit a new image.
                _image = value;
                Invalidate();
            }
        }

        /// <summary>The layer that created objects go to.</summary>
        public string CurrentLayerName { get; set; } = "default";

        public RoiObject SelectedObject { get; private set; }

        public ToolBase CurrentTool
        {
            get => _currentTool;
            set
            {
                _currentTool = value;
                // No tool, or a tool with a null cursor, falls back to the default cursor.
                Cursor = value?.Cursor ?? Cursors.Default;
                Invalidate();
            }
        }

        /// <summary>An object was selected or the selection cleared (Value null).</summary>
        public event EventHandler<EventArgs<RoiObject>> SelectedObjectChanged;

        /// <summary>An object or one of its handles was dragged.</summary>
        public event EventHandler<EventArgs<RoiObject>> ObjectChanged;

        /// <summary>A creation tool made an object; it is on the current layer.</summary>
        public event EventHandler<EventArgs<RoiObject>> ObjectCreated;

        public CanvasLayer GetLayer(string name)
        {
            // A missing layer is made and appended, so a layer's paint order is fixed when its
            // name is first asked for.
            var layer = _layers.FirstOrDefault(x => x.Name == name);
            if (layer == null)
            {
                layer = new CanvasLayer(name);
                _layers.Add(layer);
            }
            return layer;
        }

        public void AddObject(string layerName, RoiObject roiObject)
        {
            // The object is bound to this canvas's viewport when added; OnPaint binds it again on
            // every paint.
            roiObject.ViewPort = _viewPort;
            GetLayer(layerName).Objects.Add(roiObject);
            Invalidate();
        }

        public void RemoveObject(RoiObject roiObject)
        {
            // Removed from every layer, so an object placed on several layers leaves them all.
            foreach (var layer in _layers)
            {
                layer.Objects.Remove(roiObject);
            }
            if (SelectedObject == roiObject)
            {
                // Clearing a removed selection raises SelectedObjectChanged with null.
                Select(null);
            }
            Invalidate();
        }

        /// <summary>Adds an object made by a creation tool to the current layer; null (nothing made) is ignored.</summary>
        public void AddCreatedObject(RoiObject roiObject)
        {
            if (roiObject == null)
            {
                return;
            }

            // Added before the event is raised, so handlers already find the object on the current
            // layer.
            AddObject(CurrentLayerName, roiObject);
            ObjectCreated?.Invoke(this, new EventArgs<RoiObject>(roiObject));
        }

        /// <summary>Registers a tool under its Name, to be made current with SetCurrentTool.</summary>
        public void AddTool(ToolBase tool)
        {
            // Tools call back through Canvas, for example to add created objects and to repaint.
            tool.Canvas = this;
            _tools[tool.Name] = tool;
        }

        /// <summary>Makes the tool of that name current; null or an unknown name leaves no tool.</summary>
        public void SetCurrentTool(string name)
        {
            // A null or unknown name goes through the CurrentTool setter as null, which also
            // resets the cursor.
            CurrentTool = name != null && _tools.TryGetValue(name, out var tool) ? tool : null;
        }

        public void Select(RoiObject roiObject)
        {
            // Selecting the current object again, or null when nothing is selected, raises no
            // event.
            if (SelectedObject == roiObject)
            {
                return;
            }

            if (SelectedObject != null)
            {
                SelectedObject.Selected = false;
            }
            SelectedObject = roiObject;
            if (roiObject != null)
            {
                roiObject.Selected = true;
            }
            SelectedObjectChanged?.Invoke(this, new EventArgs<RoiObject>(roiObject));
            Invalidate();
        }

        /// <summary>Sets the zoom keeping the image point under viewPoint in place.</summary>
        public void ZoomAt(float scale, PointF viewPoint)
        {
            var real = _viewPort.ToRealPoint(viewPoint);
            _viewPort.Scale = scale;
            // Example: scale 1, offset 0, view point (100, 50) gives image point (100, 50); at
            // scale 2 the offset becomes (-100, -50), and 100 * 2 - 100 = 100 keeps the point in
            // place.
            _viewPort.Offset = new PointF(viewPoint.X - real.X * scale, viewPoint.Y - real.Y * scale);
            Invalidate();
        }

        /// <summary>Fits the whole image in the control, centred.</summary>
        public void ZoomFit()
        {
            if (_image == null || _image.Width == 0 || _image.Height == 0)
            {
                return;
            }

            // Example: an 800 by 600 control and a 1600 by 900 image give scale min(0.5, 0.667) =
            // 0.5, a 800 by 450 image and offset (0, 75).
            var scale = Math.Min((float)Width / _image.Width, (float)Height / _image.Height);
            _viewPort.Scale = scale;
            _viewPort.Offset = new PointF((Width - _image.Width * scale) / 2, (Height - _image.Height * scale) / 2);
            Invalidate();
        }

        /// <summary>Moves the view by dx, dy view pixels.</summary>
        public void Pan(float dx, float dy)
        {
            // Offset is in view pixels, so the shift does not depend on Scale.
            _viewPort.Offset = _viewPort.Offset.OffsetPoint(dx, dy);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            // Only the offset is a transform; the image is scaled through its drawn size, and
            // objects, handles and FindHandle all work in this translated frame.
            g.TranslateTransform(_viewPort.Offset.X, _viewPort.Offset.Y);
            if (_image != null)
            {
                // Above scale 1 pixels are shown as sharp blocks; Half pixel offset keeps them
                // aligned, and is reset so later drawing is not shifted.
                g.InterpolationMode = _viewPort.Scale > 1 ? InterpolationMode.NearestNeighbor : InterpolationMode.Bilinear;
                g.PixelOffsetMode = PixelOffsetMode.Half;
                g.DrawImage(_image, 0, 0, _image.Width * _viewPort.Scale, _image.Height * _viewPort.Scale);
                g.PixelOffsetMode = PixelOffsetMode.Default;
            }

            // A factory and render target are made for each paint over the Graphics and disposed
            // when it ends.
            using (var factory = new Factory())
            using (var renderTarget = new RenderTarget(factory, g))
            {
                var context = new PaintContext(renderTarget, _viewPort);
                foreach (var roiObject in _layers.Where(x => x.Visible).SelectMany(x => x.Objects))
                {
                    // Rebinding here covers objects put straight into a layer's public Objects
                    // list without AddObject.
                    roiObject.ViewPort = _viewPort;
                    roiObject.Paint(context);
                }

                // FindHandle keeps the same rule, so the handles of a disabled object can be
                // neither seen nor dragged.
                if (SelectedObject != null && !SelectedObject.Disable)
                {
                    PaintHandles(context, SelectedObject);
                }

                (_currentTool as IPaint)?.Paint(context);
            }
        }

        private static void PaintHandles(PaintContext e, RoiObject roiObject)
        {
            using (var fill = e.RenderTarget.CreateSolidColorBrush(Color.White.ToD2DColor()))
            using (var stroke = e.RenderTarget.CreateSolidColorBrush(roiObject.StyleSelected.Stroke.Color.ToD2DColor()))
            {
                // Each visible handle is drawn as a white square 2 * HandleSize = 8 pixels wide,
                // edged in the selected stroke colour.
                foreach (var handle in roiObject.InternalTools.Where(x => x.Visible))
                {
                    var p = handle.PointFunc(handle);
                    using (var square = e.Factory.CreatePathGeometry().OpenAction(sink => sink.AddPolygonFigure(new[]
                    {
                        p.OffsetPoint(-HandleSize, -HandleSize), p.OffsetPoint(HandleSize, -HandleSize),
                        p.OffsetPoint(HandleSize, HandleSize), p.OffsetPoint(-HandleSize, HandleSize),
                    }, FigureBegin.Filled)))
                    {
                        e.RenderTarget.FillGeometry(square, fill);
                        e.RenderTarget.DrawGeometry(square, stroke);
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus on any click lets the key events reach the canvas and its tool.
            Focus();
            if (_currentTool != null && _currentTool.MouseDown(new CanvasMouseEventArgs(e)))
            {
                return;
            }
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            // Handles are tested before objects, so a handle lying over another object still wins.
            _dragHandle = FindHandle(e.Location);
            if (_dragHandle != null)
            {
                _dragStart = e.Location;
                // Offset starts at zero and StartAction runs before the owner is marked Captured.
                _dragHandle.Offset = PointF.Empty;
                _dragHandle.StartAction?.Invoke(_dragHandle);
                _dragHandle.Owner.Captured = true;
                return;
            }

            var hit = FindObject(e.Location);
            // A click on empty space selects null, which clears the selection.
            Select(hit);
            if (hit != null)
            {
                _dragObject = hit;
                _dragObject.Captured = true;
                _lastRealPoint = _viewPort.ToRealPoint(e.Location);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_currentTool != null && _currentTool.MouseMove(new CanvasMouseEventArgs(e)))
            {
                return;
            }

            if (_dragHandle != null)
            {
                // Offset is the total movement since mouse down: down at (100, 100) and now at
                // (110, 95) gives (10, -5), not the step since the last move.
                _dragHandle.Offset = new PointF(e.X - _dragStart.X, e.Y - _dragStart.Y);
                _dragHandle.OffsetAction?.Invoke(_dragHandle);
                Invalidate();
            }
            else if (_dragObject != null)
            {
                var real = _viewPort.ToRealPoint(e.Location);
                // The step is taken in image coordinates, so a 10 pixel mouse move at scale 2
                // moves the object 5 image pixels.
                _dragObject.Location = _dragObject.Location.OffsetPoint(real.X - _lastRealPoint.X, real.Y - _lastRealPoint.Y);
                _lastRealPoint = real;
                Invalidate();
            }
            else
            {
                var hover = FindObject(e.Location);
                // Only objects whose hover flag differs from the new state are updated, so
                // repainting happens only when something changes.
                foreach (var roiObject in _layers.SelectMany(x => x.Objects).Where(x => x.IsMouseHover != (x == hover)))
                {
                    roiObject.IsMouseHover = roiObject == hover;
                    Invalidate();
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_currentTool != null && _currentTool.MouseUp(new CanvasMouseEventArgs(e)))
            {
                return;
            }

            // Read before the fields are cleared; a handle drag reports its owner, and a mouse up
            // with no drag raises nothing.
            var changed = _dragHandle?.Owner ?? _dragObject;
            _dragHandle?.EndAction?.Invoke(_dragHandle);
            _dragHandle = null;
            _dragObject = null;
            if (changed != null)
            {
                changed.Captured = false;
                ObjectChanged?.Invoke(this, new EventArgs<RoiObject>(changed));
                Invalidate();
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (_currentTool != null && _currentTool.MouseWheel(new CanvasMouseEventArgs(e)))
            {
                return;
            }

            // Example: scale 1 becomes 1.25 on a wheel step up and 0.8 on a step down; no limit is
            // placed on the scale.
            ZoomAt(e.Delta > 0 ? _viewPort.Scale * WheelZoom : _viewPort.Scale / WheelZoom, e.Location);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            _currentTool?.KeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            _currentTool?.KeyUp(e);
        }

        /// <summary>While a tool is current it gets every key, Esc and arrows included.</summary>
        protected override bool IsInputKey(Keys keyData)
        {
            // Without a tool the usual key handling applies.
            return _currentTool != null || base.IsInputKey(keyData);
        }

        /// <summary>The visible handle of the selected object under a view point.</summary>
        private PointHandle FindHandle(Point location)
        {
            if (SelectedObject == null || SelectedObject.Disable)
            {
                return null;
            }

            // The mouse point is moved into the translated frame in which PointFunc gives handle
            // positions.
            var drawPoint = new PointF(location.X - _viewPort.Offset.X, location.Y - _viewPort.Offset.Y);
            // The last matching handle wins, the one painted on top; a hit is a square of 2 *
            // HandleSize around the handle.
            return SelectedObject.InternalTools.LastOrDefault(handle => handle.Visible
                && Math.Abs(handle.PointFunc(handle).X - drawPoint.X) <= HandleSize
                && Math.Abs(handle.PointFunc(handle).Y - drawPoint.Y) <= HandleSize);
        }

        /// <summary>The topmost enabled object under a view point.</summary>
        private RoiObject FindObject(Point location)
        {
            // Objects on hidden layers and disabled objects are skipped, and the last match, the
            // one painted on top, is returned.
            return _layers.Where(x => x.Visible).SelectMany(x => x.Objects)
                .LastOrDefault(x => !x.Disable && x.IsInRange(location, Method.Geometry));
        }
    }
}
