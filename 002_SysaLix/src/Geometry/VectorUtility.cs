using System;

namespace SysaLix.Geometry
{
    /// <summary>
    /// Rotation of vectors about the origin. Angles are in degrees; a positive angle turns
    /// (1, 0) toward (0, 1), which is clockwise on screen where y points down, the same
    /// direction as Graphics.RotateTransform.
    /// </summary>
    public static class VectorUtility
    {
        public static void RotateVector(ref float x, ref float y, double angle)
        {
            double dx = x;
            double dy = y;
            RotateVector(ref dx, ref dy, angle);
            x = (float)dx;
            y = (float)dy;
        }

        public static void RotateVector(ref double x, ref double y, double angle)
        {
            double radian = angle * Math.PI / 180.0;
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);
            double rx = x * cos - y * sin;
            double ry = x * sin + y * cos;
            x = rx;
            y = ry;
        }

        public static Vector2D RotateVector(Vector2D vector, double angle)
        {
            double x = vector.X;
            double y = vector.Y;
            RotateVector(ref x, ref y, angle);
            return new Vector2D(x, y);
        }
    }
}
