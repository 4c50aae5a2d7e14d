using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using SharpDX.Direct2D1;
using SysaLix.EasyCanvas.Elements;
using SysaLix.EasyCanvas.Style;
using StrokeStyle = SysaLix.EasyCanvas.Style.StrokeStyle;

namespace SysaLix.EasyCanvas
{
    /// <summary>
    /// An object on the canvas. Its geometry is made in its own frame: image units × scale around
    /// Location, turned by Rotation; Paint and IsInRange place that frame on the canvas. Paint
    /// draws PaintNormal and, over it while the object is selected, dragged or under the mouse,
    /// PaintSelected.
    /// </summary>
    public abstract class RoiObject : IDisposable
    {
        /// <summary>How near, in view pixels, a point counts as on an outline.</summary>
        public const float HitTolerance = 4f;

        private static readonly Factory HitTestFactory = new Factory();

        public List<PointHandle> InternalTools { get; } = new List<PointHandle>();

        public IViewPort ViewPort { get; set; } = new ViewPort();

        public GeometryStyle Style { get; set; } = new GeometryStyle();

        public GeometryStyle StyleSelected { get; set; } = new GeometryStyle { Stroke = new StrokeStyle { Color = Color.Orange } };

        public GeometryStyle StyleHover { get; set; } = new GeometryStyle { Stroke = new StrokeStyle { Color = Color.Yellow } };

        public SharpDX.Direct2D1.Geometry Geometry { get; set; }

        public bool Selected { get; set; }

        public bool Captured { get; set; }

        public bool IsMouseHover { get; set; }

        /// <summary>A disabled object is shown only: it is neither hit nor dragged.</summary>
        public bool Disable { get; set; }

        public object Tag { get; set; }

        public Color Color
        {
            get => Style.Stroke.Color;
            set => Style.Stroke.Color = value;
        }

        /// <summary>The centre of the object in image coordinates.</summary>
        public virtual PointF Location { get; set; }

        /// <summary>The turn of the object's frame in degrees.</summary>
        protected virtual float Rotation => 0f;

        protected abstract SharpDX.Direct2D1.Geometry CreateGeometry(Factory factory, IViewPort viewPort);

        /// <summary>The object's frame: image units × scale, centred on Location and turned by Rotation.</summary>
        protected Matrix GetFrame(float scale)
        {
            var matrix = new Matrix();
            matrix.Translate(Location.X * scale, Location.Y * scale);
            matrix.Rotate(Rotation);
            return matrix;
        }

        public virtual void Paint(PaintContext e)
        {
            var saved = e.RenderTarget.Transform;
            using (var frame = GetFrame(e.ViewPort.Scale))
            {
                e.RenderTarget.PrependTransform(frame);
            }

            Geometry?.Dispose();
            Geometry = CreateGeometry(e.Factory, e.ViewPort);
            PaintNormal(e);
            if (Selected || Captured || IsMouseHover)
            {
                PaintSelected(e);
            }
            e.RenderTarget.Transform = saved;
        }

        public virtual void PaintNormal(PaintContext e)
        {
            if (Geometry != null)
            {
                e.Draw(Geometry, Style);
            }
        }

        public virtual void PaintSelected(PaintContext e)
        {
            if (Geometry != null)
            {
                e.Draw(Geometry, Selected || Captured ? StyleSelected : StyleHover);
            }
        }

        /// <summary>The axis-aligned bounds of the object in image coordinates.</summary>
        public virtual RectangleF GetBounds()
        {
            using (var geometry = CreateGeometry(HitTestFactory, ViewPort))
            using (var frame = GetFrame(ViewPort.Scale))
            {
                if (geometry == null)
                {
                    return RectangleF.Empty;
                }

                var b = geometry.GetBounds(frame.ToRawMatrix());
                return RectangleF.FromLTRB(b.Left / ViewPort.Scale, b.Top / ViewPort.Scale, b.Right / ViewPort.Scale, b.Bottom / ViewPort.Scale);
            }
        }

        /// <summary>Whether a point in view coordinates hits the object.</summary>
        public virtual bool IsInRange(Point point, Method method)
        {
            var real = ViewPort.ToRealPoint(point);
            if (method == Method.MinimumBounding)
            {
                var bounds = GetBounds();
                bounds.Inflate(HitTolerance / ViewPort.Scale, HitTolerance / ViewPort.Scale);
                return bounds.Contains(real);
            }

            using (var geometry = CreateGeometry(HitTestFactory, ViewPort))
            using (var frame = GetFrame(ViewPort.Scale))
            {
                if (geometry == null)
                {
                    return false;
                }

                frame.Invert();
                var local = new[] { real.ScalePoint(ViewPort.Scale) };
                frame.TransformPoints(local);
                return geometry.FillContainsPoint(local[0].ToD2DPointF())
                    || geometry.StrokeContainsPoint(local[0].ToD2DPointF(), Style.Stroke.StrokeWidth + 2 * HitTolerance);
            }
        }

        /// <summary>
        /// Adds a handle that sets a radius: it sits at that radius from Location in the direction
        /// angle (degrees, before Rotation) and sets the radius to its distance from Location.
        /// </summary>
        protected void AddRadiusHandle(Func<float> radius, Action<float> setRadius, Func<float> angle)
        {
            var start = PointF.Empty;
            InternalTools.Add(new PointHandle(this)
            {
                PointFunc = handle => Location.OffsetPoint(GeometryHelper.RotateVector(new PointF(radius(), 0), angle() + Rotation)).ScalePoint(ViewPort.Scale),
                StartAction = handle => start = handle.PointFunc(handle),
                OffsetAction = handle => setRadius(GeometryHelper.GetDistance(Location.ScalePoint(ViewPort.Scale), start.OffsetPoint(handle.Offset)) / ViewPort.Scale),
            });
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Geometry?.Dispose();
                Geometry = null;
            }
        }
    }
}
