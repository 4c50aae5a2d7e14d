// Stand-in for the native library behind EVSArithmCaller.PositionCorrection: the choice of the
// correction algorithm and the 3×3 correction matrix, written in C#.
using System;
using System.Drawing;

namespace EVSArithmCaller
{
    /// <summary>
    /// Position correction: getInstance gives the object that computes the correction matrix for an
    /// algorithm type, transform applies such a matrix to a point.
    /// The matrix is float[9], stored column by column: x' = m0·x + m3·y + m6, y' = m1·x + m4·y + m7
    /// (the translation is at 6 and 7, as the callers scale it); it maps reference-image
    /// coordinates onto the current image.
    /// </summary>
    public static class PositionCorrection
    {
        public enum ArithmType
        {
            /// <summary>Shape and content (轮廓和内容): PositionCorrectMatch.</summary>
            shape_content_match = 0,

            /// <summary>Shape only (轮廓): PositionCorrectMatch.</summary>
            shape_match = 1,

            /// <summary>Gray-level mark with a small rotation: PositionCorrectFindMark.</summary>
            small_transform_match = 2,
        }

        /// <summary>
        /// The correction object for type t. Five correction tools (barycentre, circle, edge,
        /// edge and angle, double template) never set their type, so they ask for type 0 and cast
        /// the result to their own class. The classes are therefore chained (PositionCorrectMatch
        /// derives from PositionCorrectDoubleFindMark, that from PositionCorrectGeometry, then
        /// PositionCorrectSingleBorder, PositionCorrectCircle, PositionCorrectBaryCenter), and
        /// the object of types 0 and 1 serves all of them.
        /// </summary>
        public static object getInstance(ArithmType t)
        {
            if (t == ArithmType.small_transform_match)
                return new PositionCorrectFindMark();
            return new PositionCorrectMatch(t == ArithmType.shape_match);
        }

        /// <summary>Maps (x,y) through the matrix m.</summary>
        public static void transform(float[] m, ref float x, ref float y)
        {
            float tx = m[0] * x + m[3] * y + m[6];
            y = m[1] * x + m[4] * y + m[7];
            x = tx;
        }

        /// <summary>The matrix of the turn by angle (degrees) about from followed by the shift onto to.</summary>
        internal static float[] Rigid(double angle, PointF from, PointF to)
        {
            double rad = angle * Math.PI / 180, c = Math.Cos(rad), s = Math.Sin(rad);
            return new[]
            {
                (float)c, (float)s, 0f,
                (float)-s, (float)c, 0f,
                (float)(to.X - (c * from.X - s * from.Y)), (float)(to.Y - (s * from.X + c * from.Y)), 1f,
            };
        }

        /// <summary>The direction of the line from a to b in degrees.</summary>
        internal static double Direction(PointF a, PointF b)
        {
            return Math.Atan2(b.Y - a.Y, b.X - a.X) * 180 / Math.PI;
        }

        /// <summary>The angle wrapped into (−180, 180].</summary>
        internal static double Wrap(double angle)
        {
            angle %= 360;
            return angle > 180 ? angle - 360 : angle <= -180 ? angle + 360 : angle;
        }
    }
}
