// Stand-in for the native library entry points of EVSArithmCaller.EVSArithm: template matching,
// all-angle (on the edge features of a registered template) and small-angle (gray-level
// correlation), in C# on System.Drawing.Bitmap.
using System;
using System.Collections.Generic;
using System.Drawing;
using PictureProcessCaller;

namespace EVSArithmCaller
{
    public partial class EVSArithm
    {
        #region Template matching

        /// <summary>
        /// A place where a template was found: its centre (OffX, OffY; from the image centre for
        /// the all-angle functions, from the searched image's top-left for the small-angle ones),
        /// its turn Angle (degrees, as VectorUtility.RotateVector turns) and its Reliability (the
        /// gray correlation; 0 when nothing was found).
        /// </summary>
        public class MatchInfo
        {
            public float OffX;
            public float OffY;
            public float Angle;
            public float Reliability;
        }

        /// <summary>
        /// All-angle match of the template registered as templateId (EVSArithmCallerUtility /
        /// PositionCorrectMatch.loadTemplate) with its centre inside search, turned by at most
        /// angleRange either way: the best pose whose share of agreeing edge features reaches
        /// minProfileMatchRatio, Reliability its gray correlation (at least 0.001, so that it counts
        /// as found). Reliability is 0 when no pose reaches the ratio; null on error. maxResults is
        /// not used (one result).
        /// </summary>
        public MatchInfo matchGray8(int templateId, Bitmap img, float angleRange, float minProfileMatchRatio, int maxResults, Rectangle search)
        {
            var matches = MatchShape(templateId, img, angleRange, minProfileMatchRatio, 0, 1, search);
            if (matches == null)
                return null;
            return matches.Length > 0 ? matches[0] : new MatchInfo();
        }

        /// <summary>
        /// As matchGray8, every pose (at most maxResults, all when negative) whose share of
        /// agreeing edge features reaches minProfileMatchRatio and whose gray correlation reaches
        /// minReliability.
        /// </summary>
        public bool matchGray8Ext(int templateId, Bitmap img, float angleRange, float minProfileMatchRatio, float minReliability, int maxResults,
            Rectangle search, ref MatchInfo[] matches)
        {
            matches = MatchShape(templateId, img, angleRange, minProfileMatchRatio, minReliability, maxResults < 0 ? int.MaxValue : maxResults, search);
            return matches != null;
        }

        private static MatchInfo[] MatchShape(int templateId, Bitmap img, float angleRange, float minShape, float minContent, int maxCount, Rectangle search)
        {
            ShapeModel model = ShapeModel.Get(templateId);
            if (model == null)
            {
                Fail("模板未注册，请先加载模板");
                return null;
            }
            if (!CanRead(img))
                return null;
            var list = new List<MatchInfo>();
            foreach (var pose in model.Find(Gray8.ReadGray(img), search, angleRange, minShape, maxCount, 0))
                if (pose.Content >= minContent)
                    list.Add(new MatchInfo
                    {
                        OffX = (float)(pose.X - img.Width / 2),
                        OffY = (float)(pose.Y - img.Height / 2),
                        Angle = (float)pose.Angle,
                        Reliability = (float)Math.Max(pose.Content, 1e-3),
                    });
            Ok();
            return list.ToArray();
        }

        /// <summary>
        /// Gray-level match of tmpl in search (the cut-out search region), turned by up to 10°
        /// either way; the images are reduced by 2^min(accX, accY) for the full search. OffX/OffY
        /// is the centre of the best place from search's top-left, Reliability its correlation.
        /// Null when tmpl does not fit into search. The three flags are not used.
        /// </summary>
        public MatchInfo findMarkWithSmallAngle(Bitmap search, Bitmap tmpl, int accX, int accY, bool b1 = false, bool b2 = false, bool b3 = false)
        {
            MatchInfo[] matches;
            if (!FindMarks(search, tmpl, Math.Min(accX, accY), -1, false, 1, out matches))
                return null;
            return matches[0];
        }

        /// <summary>
        /// As findMarkWithSmallAngle, every place with a correlation of at least minReliability;
        /// useMask leaves the template's corners out (only its inscribed ellipse is compared), so
        /// that a turned part is not judged by its background. The other flags are not used.
        /// </summary>
        public bool findMarkExt(Bitmap search, Bitmap tmpl, int accX, int accY, float minReliability, bool b1, bool useMask, bool b2, out MatchInfo[] matches)
        {
            return FindMarks(search, tmpl, Math.Min(accX, accY), minReliability, useMask, int.MaxValue, out matches);
        }

        private static bool FindMarks(Bitmap search, Bitmap tmpl, int level, double minScore, bool ellipse, int maxCount, out MatchInfo[] matches)
        {
            matches = new MatchInfo[0];
            if (!FindGray(search, tmpl, Rectangle.Empty, level, 10, minScore, ellipse, maxCount, out var hits))
                return false;
            matches = hits.ConvertAll(h => new MatchInfo { OffX = (float)h.X, OffY = (float)h.Y, Angle = (float)h.Angle, Reliability = (float)Math.Max(0, h.Score) }).ToArray();
            return true;
        }

        /// <summary>
        /// GraySearch.Find of tmpl in the part rect of img (all of it when empty); the hits are in
        /// img's coordinates. False (with LastError) when there is no place for tmpl, or when
        /// maxCount is 1 and nothing was found.
        /// </summary>
        internal static bool FindGray(Bitmap img, Bitmap tmpl, Rectangle rect, int level, double maxAngle, double minScore, bool ellipse, int maxCount,
            out List<GraySearch.Hit> hits)
        {
            hits = new List<GraySearch.Hit>();
            if (tmpl == null)
                return Fail("模板为空，请先加载模板");
            if (!CanRead(img) || !CanRead(tmpl))
                return false;
            Gray8 part = GraySearch.Crop(Gray8.ReadGray(img), rect, out Point offset), t = Gray8.ReadGray(tmpl);
            if (part.Width < t.Width || part.Height < t.Height)
                return Fail("搜索区域比模板小");
            hits = GraySearch.Find(part, t, level, maxAngle, minScore, maxCount, ellipse);
            for (int i = 0; i < hits.Count; i++)
            {
                var h = hits[i];
                h.X += offset.X;
                h.Y += offset.Y;
                hits[i] = h;
            }
            return maxCount == 1 && hits.Count == 0 ? Fail("没有找到模板") : Ok();
        }

        #endregion
    }
}
