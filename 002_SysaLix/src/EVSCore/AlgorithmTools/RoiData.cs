using System;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// Base of the region classes: a rectangle of Width × Height around Location, rotated by Angle
    /// degrees. Round and polygonal regions override the size and bounding box.
    /// </summary>
    public abstract class RoiData : IRoiData
    {
        public string DisplayName { get; set; }

        public PointF Location { get; set; }

        [JsonIgnore]
        public float CenterX
        {
            get => Location.X;
            set => Location = new PointF(value, Location.Y);
        }

        [JsonIgnore]
        public float CenterY
        {
            get => Location.Y;
            set => Location = new PointF(Location.X, value);
        }

        public virtual float Width { get; set; }

        public virtual float Height { get; set; }

        public float Angle { get; set; }

        [JsonIgnore]
        public RectangleF Rectangle => new RectangleF(CenterX - Width / 2, CenterY - Height / 2, Width, Height);

        [JsonIgnore]
        public PointF TopLeft => Rectangle.Location;

        [JsonIgnore]
        public virtual RectangleF BoundingBox
        {
            get
            {
                PointF[] corners = GetCorners();
                float left = corners.Min(p => p.X);
                float top = corners.Min(p => p.Y);
                return RectangleF.FromLTRB(left, top, corners.Max(p => p.X), corners.Max(p => p.Y));
            }
        }

        /// <summary>The four corners of the rotated rectangle, clockwise from the top left.</summary>
        public PointF[] GetCorners()
        {
            double radian = Angle * Math.PI / 180.0;
            float cos = (float)Math.Cos(radian);
            float sin = (float)Math.Sin(radian);
            float hw = Width / 2;
            float hh = Height / 2;
            return new[] { new PointF(-hw, -hh), new PointF(hw, -hh), new PointF(hw, hh), new PointF(-hw, hh) }
                .Select(p => new PointF(CenterX + p.X * cos - p.Y * sin, CenterY + p.X * sin + p.Y * cos))
                .ToArray();
        }

        /// <summary>
        /// A copy of this region moved by the position correction: the centre is mapped through the
        /// matrix and the region turned by the correction angle.
        /// </summary>
        public virtual IRoiData Transform(PositionCorrectionInfo positionCorrectionInfo)
        {
            RoiData roi = this.SerializingClone<RoiData>();
            roi.Location = positionCorrectionInfo.Transform(Location);
            roi.Angle = Angle + positionCorrectionInfo.Angle;
            return roi;
        }
    }
}
