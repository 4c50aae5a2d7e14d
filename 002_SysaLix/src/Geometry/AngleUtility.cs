using System;

namespace SysaLix.Geometry
{
    public static class AngleUtility
    {
        /// <summary>
        /// Signed angle in degrees, in (-180, 180], that turns vector 1 onto the direction of
        /// vector 2 with VectorUtility.RotateVector. Positive is clockwise on screen (y down).
        /// Returns 0 when either vector has zero length.
        /// </summary>
        public static double GetAngle4Vector(double x1, double y1, double x2, double y2)
        {
            double cross = x1 * y2 - y1 * x2;
            double dot = x1 * x2 + y1 * y2;
            return Math.Atan2(cross, dot) * 180.0 / Math.PI;
        }
    }
}
