/*
 * A polygon region whose size and centre follow from its points: setting Points moves Location to
 * the bounding-box centre, and Width, Height and BoundingBox are computed from the points, not
 * stored.
 */
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.GraspRoi
{
    /// <summary>A closed polygon through Points; Location is the centre of its bounding box.</summary>
    [JsonSerializeFlag("f39445df-a33d-45a1-889a-dfceb8ab67f2")]
    public class SetPolygonRoi : RoiData
    {
        private PointF[] _points = new PointF[0];

        public PointF[] Points
        {
            get => _points;
            set
            {
                // A null array becomes empty; an empty array leaves Location where it was.
                _points = value ?? new PointF[0];
                if (_points.Length > 0)
                {
                    RectangleF box = BoundingBox;
                    Location = new PointF(box.X + box.Width / 2, box.Y + box.Height / 2);
                }
            }
        }

        [JsonIgnore]
        public override float Width
        {
            get => BoundingBox.Width;
            // Writes are ignored, so the size changes only through Points.
            set { }
        }

        [JsonIgnore]
        public override float Height
        {
            get => BoundingBox.Height;
            set { }
        }

        /// <summary>
        /// Points (10,0) and (0,5) give a box from (0,0) to (10,5): Width 10, Height 5.
        /// </summary>
        [JsonIgnore]
        public override RectangleF BoundingBox => _points.Length == 0
            ? RectangleF.Empty
            : RectangleF.FromLTRB(_points.Min(p => p.X), _points.Min(p => p.Y), _points.Max(p => p.X), _points.Max(p => p.Y));

        public override IRoiData Transform(PositionCorrectionInfo positionCorrectionInfo)
        {
            // Only DisplayName and the moved points are set on the copy; setting Points recomputes
            // its Location.
            return new SetPolygonRoi
            {
                DisplayName = DisplayName,
                Points = _points.Select(positionCorrectionInfo.Transform).ToArray(),
            };
        }
    }
}
