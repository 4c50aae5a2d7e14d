// Stand-in for the native library behind EVSArithmCaller.PositionCorrectFindMark: correction by a
// gray-level mark turned by a small angle, written in C#.
using System.Drawing;

namespace EVSArithmCaller
{
    /// <summary>Correction by one gray-level mark (template) turned by less than about 10°.</summary>
    public class PositionCorrectFindMark
    {
        /// <summary>
        /// Finds tmpl in the search rectangle of img (turned by up to 10° when matchAngle, else not
        /// turned; images reduced by 2^accDegree for the full search). matrix turns by the found
        /// angle about refPt (the template centre in the reference image) and moves refPt onto the
        /// found centre; score is the correlation. The flag is not used.
        /// </summary>
        public bool getCorrectMatrix(Bitmap img, Bitmap tmpl, PointF refPt, Rectangle search, int accDegree, bool b, out float[] matrix, out float score,
            bool matchAngle)
        {
            matrix = new float[0];
            score = 0;
            if (!EVSArithm.FindGray(img, tmpl, search, accDegree, matchAngle ? 10 : 0, -1, false, 1, out var hits))
                return false;
            score = (float)hits[0].Score;
            matrix = PositionCorrection.Rigid(hits[0].Angle, refPt, new PointF((float)hits[0].X, (float)hits[0].Y));
            return true;
        }

        /// <summary>The centre of tmpl found (not turned) in the search rectangle of the reference image.</summary>
        public bool findMark(Bitmap refImg, Bitmap tmpl, Rectangle search, int accDegree, bool b, out PointF pos)
        {
            pos = PointF.Empty;
            if (!EVSArithm.FindGray(refImg, tmpl, search, accDegree, 0, -1, false, 1, out var hits))
                return false;
            pos = new PointF((float)hits[0].X, (float)hits[0].Y);
            return true;
        }
    }
}
