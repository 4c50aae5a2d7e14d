// Stand-in for the native library behind EVSArithmCaller.PositionCorrectSingleBorder: correction
// by one edge line, written in C#.
using System.Drawing;

namespace EVSArithmCaller
{
    /// <summary>Correction by one edge line (see PositionCorrection.getInstance for the base class).</summary>
    public class PositionCorrectSingleBorder : PositionCorrectCircle
    {
        public class LineInfo
        {
            public PointF start;
            public PointF end;
        }

        /// <summary>
        /// m turns the template line about its midpoint onto the direction of the current line and
        /// moves the midpoint onto the current line's midpoint.
        /// </summary>
        public bool getCorrectMatrix(LineInfo tmpl, LineInfo cur, ref float[] m)
        {
            if (tmpl.start == tmpl.end || cur.start == cur.end)
                return EVSArithm.Fail("直线的两个端点重合");
            double angle = PositionCorrection.Wrap(PositionCorrection.Direction(cur.start, cur.end) - PositionCorrection.Direction(tmpl.start, tmpl.end));
            m = PositionCorrection.Rigid(angle, Middle(tmpl), Middle(cur));
            return EVSArithm.Ok();
        }

        private static PointF Middle(LineInfo line)
        {
            return new PointF((line.start.X + line.end.X) / 2, (line.start.Y + line.end.Y) / 2);
        }
    }
}
