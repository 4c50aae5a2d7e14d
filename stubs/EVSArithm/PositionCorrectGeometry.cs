// Stand-in for the native library behind EVSArithmCaller.PositionCorrectGeometry: correction by
// the crossing and angle of two lines, written in C#.
using System;
using System.Drawing;

namespace EVSArithmCaller
{
    /// <summary>
    /// Correction by two lines (see PositionCorrection.getInstance for the base class); its
    /// LineInfo is the one of PositionCorrectSingleBorder.
    /// </summary>
    public class PositionCorrectGeometry : PositionCorrectSingleBorder
    {
        /// <summary>
        /// m turns by the mean turn of the two lines about the crossing of the template lines and
        /// moves that crossing onto the crossing of the current lines.
        /// </summary>
        public bool getCorrectMatrix(LineInfo t1, LineInfo t2, LineInfo c1, LineInfo c2, ref float[] m)
        {
            if (!Cross(t1, t2, out PointF from) || !Cross(c1, c2, out PointF to))
                return EVSArithm.Fail("两条直线平行，没有交点");
            double turn1 = PositionCorrection.Wrap(PositionCorrection.Direction(c1.start, c1.end) - PositionCorrection.Direction(t1.start, t1.end));
            double turn2 = PositionCorrection.Wrap(PositionCorrection.Direction(c2.start, c2.end) - PositionCorrection.Direction(t2.start, t2.end));
            m = PositionCorrection.Rigid(turn1 + PositionCorrection.Wrap(turn2 - turn1) / 2, from, to);
            return EVSArithm.Ok();
        }

        private static bool Cross(LineInfo a, LineInfo b, out PointF p)
        {
            double dx1 = a.end.X - a.start.X, dy1 = a.end.Y - a.start.Y, dx2 = b.end.X - b.start.X, dy2 = b.end.Y - b.start.Y;
            double d = dx1 * dy2 - dy1 * dx2;
            p = PointF.Empty;
            if (Math.Abs(d) < 1e-9)
                return false;
            double t = ((b.start.X - a.start.X) * dy2 - (b.start.Y - a.start.Y) * dx2) / d;
            p = new PointF((float)(a.start.X + t * dx1), (float)(a.start.Y + t * dy1));
            return true;
        }
    }
}
