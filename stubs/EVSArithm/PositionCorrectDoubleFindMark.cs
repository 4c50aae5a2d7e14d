// Stand-in for the native library behind EVSArithmCaller.PositionCorrectDoubleFindMark:
// correction by two gray-level marks, written in C#.
using System.Drawing;

namespace EVSArithmCaller
{
    /// <summary>Correction by two gray-level marks (see PositionCorrection.getInstance for the base class).</summary>
    public class PositionCorrectDoubleFindMark : PositionCorrectGeometry
    {
        /// <summary>
        /// Finds t1 in s1 and t2 in s2 (each turned by up to 10°; images reduced by 2^accDegree for
        /// the full search). matrix turns the line ref1→ref2 onto the line between the found
        /// centres about its midpoint and moves that midpoint onto theirs; score1/score2 are the
        /// correlations. The flag is not used.
        /// </summary>
        public bool getCorrectMatrix(Bitmap img, Bitmap t1, PointF ref1, Rectangle s1, Bitmap t2, PointF ref2, Rectangle s2, int accDegree, bool b,
            ref float[] matrix, ref float score1, ref float score2)
        {
            if (!EVSArithm.FindGray(img, t1, s1, accDegree, 10, -1, false, 1, out var hits1))
                return false;
            score1 = (float)hits1[0].Score;
            if (!EVSArithm.FindGray(img, t2, s2, accDegree, 10, -1, false, 1, out var hits2))
                return false;
            score2 = (float)hits2[0].Score;
            PointF c1 = new PointF((float)hits1[0].X, (float)hits1[0].Y), c2 = new PointF((float)hits2[0].X, (float)hits2[0].Y);
            if (ref1 == ref2 || c1 == c2)
                return EVSArithm.Fail("两个模板的位置重合");
            double angle = PositionCorrection.Wrap(PositionCorrection.Direction(c1, c2) - PositionCorrection.Direction(ref1, ref2));
            matrix = PositionCorrection.Rigid(angle, new PointF((ref1.X + ref2.X) / 2, (ref1.Y + ref2.Y) / 2), new PointF((c1.X + c2.X) / 2, (c1.Y + c2.Y) / 2));
            return true;
        }

        /// <summary>The centre of tmpl found (not turned) in the search rectangle of the reference image.</summary>
        public bool findMark(Bitmap refImg, Bitmap tmpl, Rectangle search, int accDegree, bool b, ref PointF pos)
        {
            if (!EVSArithm.FindGray(refImg, tmpl, search, accDegree, 0, -1, false, 1, out var hits))
                return false;
            pos = new PointF((float)hits[0].X, (float)hits[0].Y);
            return true;
        }
    }
}
