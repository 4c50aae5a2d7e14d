/*
 * Thin SharpDX Direct2D helpers that create brushes and path geometries, draw a line with the
 * brush passed first, fill a path geometry through a callback, and convert between GDI+ Matrix and
 * RawMatrix3x2. Together they let a GDI+ transform be composed onto a render target.
 */
using System;
using System.Drawing.Drawing2D;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;

namespace SysaLix.EasyCanvas
{
    public static class Direct2DExtensions
    {
        public static SolidColorBrush CreateSolidColorBrush(this RenderTarget renderTarget, RawColor4 color)
        {
            return new SolidColorBrush(renderTarget, color);
        }

        public static void DrawLine(this RenderTarget renderTarget, Brush brush, float strokeWidth, RawVector2 point0, RawVector2 point1)
        {
            renderTarget.DrawLine(point0, point1, brush, strokeWidth);
        }

        public static PathGeometry CreatePathGeometry(this Factory factory)
        {
            return new PathGeometry(factory);
        }

        /// <summary>Writes the geometry's figures through its sink and closes it.</summary>
        public static SharpDX.Direct2D1.Geometry OpenAction(this PathGeometry geometry, Action<GeometrySink> action)
        {
            // The action writes figures into the open sink, and Close runs after it, so the
            // returned geometry is complete.
            using (var sink = geometry.Open())
            {
                action(sink);
                sink.Close();
            }
            return geometry;
        }

        /// <summary>Multiplies a GDI+ transform onto the render target's: the matrix is applied first.</summary>
        public static void PrependTransform(this RenderTarget renderTarget, Matrix matrix)
        {
            using (var current = renderTarget.Transform.ToMatrix())
            {
                // Matrix.Multiply defaults to MatrixOrder.Prepend, giving matrix × current, so a
                // point is mapped by the given matrix first and then by the existing transform.
                current.Multiply(matrix);
                renderTarget.Transform = current.ToRawMatrix();
            }
        }

        public static Matrix ToMatrix(this RawMatrix3x2 matrix)
        {
            return new Matrix(matrix.M11, matrix.M12, matrix.M21, matrix.M22, matrix.M31, matrix.M32);
        }

        public static RawMatrix3x2 ToRawMatrix(this Matrix matrix)
        {
            var e = matrix.Elements;
            // Elements holds the affine values in the same order as RawMatrix3x2: M11, M12, M21,
            // M22, then the translation M31, M32.
            return new RawMatrix3x2(e[0], e[1], e[2], e[3], e[4], e[5]);
        }
    }
}
