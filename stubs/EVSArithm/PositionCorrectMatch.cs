// Stand-in for the native library behind EVSArithmCaller.PositionCorrectMatch: correction by an
// all-angle shape template, written in C#.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    /// <summary>
    /// Correction by an all-angle shape template (see PositionCorrection.getInstance for the base
    /// class). Templates are kept by id for the whole process; EVSArithm.matchGray8 uses the same ids.
    /// </summary>
    public class PositionCorrectMatch : PositionCorrectDoubleFindMark
    {
        private readonly bool _shapeOnly;

        internal PositionCorrectMatch(bool shapeOnly)
        {
            _shapeOnly = shapeOnly;
        }

        /// <summary>
        /// Registers tmpl (its edge features of a step ≥ boundaryContrast inside roiPts and outside
        /// ngPts, both in template coordinates or null) in slot oldId when that slot is registered,
        /// else in a new one; returns the slot, or -1 (with LastError) when tmpl has too few
        /// features. accDegree is used when matching.
        /// </summary>
        public int loadTemplate(int oldId, Bitmap tmpl, int boundaryContrast, Point[] roiPts, Point[][] ngPts, int accDegree = 0)
        {
            if (!EVSArithm.CanRead(tmpl))
                return -1;
            var model = ShapeModel.Create(Gray8.ReadGray(tmpl), boundaryContrast, roiPts, ngPts, out string error);
            if (model == null)
            {
                EVSArithm.Fail(error);
                return -1;
            }
            EVSArithm.Ok();
            return ShapeModel.Register(oldId, model);
        }

        /// <summary>
        /// Finds template id in img with its centre inside search (all of img when empty), turned
        /// by up to angleRange either way; the full search runs on images reduced 2^accDegree times
        /// more. The score is the share of agreeing edge features, for the shape-and-content type
        /// the smaller of that and the gray correlation; it must reach minRatio, which returns the
        /// score. matrix turns by the found angle about refPt (the template centre in the reference
        /// image) and moves refPt onto the found centre.
        /// </summary>
        public bool getCorrectMatrix(int id, PointF refPt, Bitmap img, int angleRange, ref float minRatio, Rectangle search, ref float[] matrix, int accDegree = 0)
        {
            ShapeModel model = ShapeModel.Get(id);
            if (model == null)
                return EVSArithm.Fail("模板未注册，请先加载模板");
            if (!EVSArithm.CanRead(img))
                return false;
            float wanted = minRatio;
            var poses = model.Find(Gray8.ReadGray(img), search, angleRange, wanted, 4, accDegree);
            minRatio = 0;
            foreach (var pose in poses)
            {
                float score = (float)(_shapeOnly ? pose.Shape : Math.Min(pose.Shape, pose.Content));
                if (score <= minRatio)
                    continue;
                minRatio = score;
                matrix = PositionCorrection.Rigid(pose.Angle, refPt, new PointF((float)pose.X, (float)pose.Y));
            }
            return minRatio >= wanted && minRatio > 0 ? EVSArithm.Ok() : EVSArithm.Fail("没有找到匹配度足够的模板");
        }

        /// <summary>The feature points of template id relative to its top-left (none when it is not registered).</summary>
        public IEnumerable<PointF> getCharactors(int id, int accDegree = 0)
        {
            return ShapeModel.Get(id)?.Charactors ?? new List<PointF>();
        }
    }
}
