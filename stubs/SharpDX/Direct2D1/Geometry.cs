// Stands in for SharpDX.Direct2D1.Geometry (SharpDX): a shape kept as two GDI+ paths, its outline
// (every figure) and its fill (the filled figures), so that it is drawn and hit-tested the same.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using SharpDX.Mathematics.Interop;

namespace SharpDX.Direct2D1
{
    public class Geometry : IDisposable
    {
        internal GraphicsPath Outline { get; } = new GraphicsPath();

        internal GraphicsPath Fill { get; } = new GraphicsPath(FillMode.Winding);

        public Geometry(Factory factory)
        {
        }

        public bool FillContainsPoint(RawVector2 point)
        {
            return Fill.IsVisible(point.X, point.Y);
        }

        public bool StrokeContainsPoint(RawVector2 point, float strokeWidth)
        {
            using (var pen = new Pen(Color.Black, strokeWidth))
            {
                return Outline.IsOutlineVisible(point.X, point.Y, pen);
            }
        }

        /// <summary>The bounds of the outline after the given transform.</summary>
        public RawRectangleF GetBounds(RawMatrix3x2 worldTransform)
        {
            using (var path = (GraphicsPath)Outline.Clone())
            using (var matrix = new Matrix(worldTransform.M11, worldTransform.M12, worldTransform.M21, worldTransform.M22, worldTransform.M31, worldTransform.M32))
            {
                path.Transform(matrix);
                var bounds = path.GetBounds();
                return new RawRectangleF(bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
            }
        }

        public void Dispose()
        {
            Outline.Dispose();
            Fill.Dispose();
        }
    }
}
