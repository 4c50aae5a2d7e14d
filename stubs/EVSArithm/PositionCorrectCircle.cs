// Stand-in for the native library behind EVSArithmCaller.PositionCorrectCircle: correction by a
// circle centre, written in C#.
using System.Drawing;

namespace EVSArithmCaller
{
    /// <summary>Correction by the centre of a circle (a shift; see PositionCorrection.getInstance for the base class).</summary>
    public class PositionCorrectCircle : PositionCorrectBaryCenter
    {
        public class CircleInfo
        {
            public PointF center;
        }

        /// <summary>m is the shift of the reference centre onto the current one.</summary>
        public bool getCorrectMatrix(PointF refCentre, PointF curCentre, ref float[] m)
        {
            m = PositionCorrection.Rigid(0, refCentre, curCentre);
            return EVSArithm.Ok();
        }
    }
}
