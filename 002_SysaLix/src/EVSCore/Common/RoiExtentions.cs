using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;

namespace SysaLix.EVSCore.Common
{
    /// <summary>
    /// The outline of a region as a polygon for the native functions (filled by the even-odd rule
    /// at pixel centres), and the shape that draws it.
    /// </summary>
    public static class RoiExtentions
    {
        /// <summary>Points on the outline of a round region.</summary>
        private const int ArcSteps = 72;

        /// <summary>
        /// The outline of the region in image pixels. A rectangle gives its four corners, a
        /// polygon its points, a round region points along its arcs (a ring or sector goes out
        /// along the outer arc and back along the inner one). inflate grows the outline by one
        /// pixel, so that the pixels on the border are inside.
        /// </summary>
        public static Point[] GetRoiPoints(this IRoiData roi, bool inflate = false)
        {
            float grow = inflate ? 1f : 0f;
            PointF center = new PointF(roi.CenterX, roi.CenterY);
            IEnumerable<PointF> points;
            switch (roi)
            {
                case SetPolygonRoi polygon:
                    points = polygon.Points.Select(p => Away(p, center, grow));
                    break;
                case SetCrossRoi _:
                    points = new[] { center };
                    break;
                case SetCircleRoi circle:
                    points = Arc(center, circle.Radius + grow, 0, 360, false);
                    break;
                case SetSectorRoi sector:
                    points = Sector(center, sector.InnerRadius - grow, sector.OuterRadius + grow, sector.StartAngle + sector.Angle, sector.EndAngle + sector.Angle);
                    break;
                case SetRingRoi ring:
                    points = Arc(center, ring.OuterRadius + grow, 0, 360, true)
                        .Concat(Arc(center, Math.Max(0, ring.InnerRadius - grow), 360, 0, true));
                    break;
                case SetEllipseRoi ellipse:
                    points = Arc(PointF.Empty, 1, 0, 360, false)
                        .Select(p => Rotate(new PointF(p.X * (ellipse.Width / 2 + grow), p.Y * (ellipse.Height / 2 + grow)), ellipse.Angle, center));
                    break;
                default:
                    float hw = roi.Width / 2 + grow;
                    float hh = roi.Height / 2 + grow;
                    points = new[] { new PointF(-hw, -hh), new PointF(hw, -hh), new PointF(hw, hh), new PointF(-hw, hh) }
                        .Select(p => Rotate(p, roi.Angle, center));
                    break;
            }
            return points.Select(p => new Point((int)Math.Round(p.X), (int)Math.Round(p.Y))).ToArray();
        }

        /// <summary>The outlines of the active mask regions (RoiMode Mask) of a tool.</summary>
        public static Point[][] GetNgRoiPoints(this List<CanvasToolInfo> tools)
        {
            return (tools ?? new List<CanvasToolInfo>())
                .Where(x => x.IsActived && x.RoiMode == CanvasToolMode.Mask && x.AutoRoiData != null)
                .Select(x => x.AutoRoiData.GetRoiPoints())
                .ToArray();
        }

        /// <summary>The shape that draws the region as it is.</summary>
        public static IOutputRoiData GetOutputRoiData(this IRoiData roi)
        {
            PointF center = new PointF(roi.CenterX, roi.CenterY);
            switch (roi)
            {
                case SetPolygonRoi polygon:
                    return new RenderPolygon { Points = polygon.Points.ToArray(), Location = center, Width = roi.Width, Height = roi.Height };
                case SetCrossRoi _:
                    return new RenderPoint(center);
                case SetCircleRoi circle:
                    return new RenderCircle(center, circle.Radius);
                case SetSectorRoi sector:
                    return new RenderSector(center, roi.Width, roi.Height, sector.StartAngle + sector.Angle, sector.EndAngle + sector.Angle, sector.OuterRadius, sector.InnerRadius);
                case SetRingRoi ring:
                    return new RenderRing { Location = center, InnerRadius = ring.InnerRadius, OuterRadius = ring.OuterRadius, Width = roi.Width, Height = roi.Height };
                case SetEllipseRoi _:
                    return new RenderEllipse { Location = center, Width = roi.Width, Height = roi.Height, Angle = roi.Angle };
                default:
                    return new RenderRectangle(center, roi.Width, roi.Height, roi.Angle);
            }
        }

        /// <summary>An annular sector: the outer arc from start to end, then the inner arc back (the centre when the inner radius is 0).</summary>
        private static IEnumerable<PointF> Sector(PointF center, float innerRadius, float outerRadius, float startAngle, float endAngle)
        {
            float sweep = endAngle - startAngle;
            while (sweep <= 0)
            {
                sweep += 360;
            }
            sweep = Math.Min(sweep, 360);
            IEnumerable<PointF> outer = Arc(center, outerRadius, startAngle, startAngle + sweep, true);
            return innerRadius > 0
                ? outer.Concat(Arc(center, innerRadius, startAngle + sweep, startAngle, true))
                : outer.Concat(new[] { center });
        }

        /// <summary>Points of the arc from angle from to angle to (degrees, clockwise on the image); includeEnd adds the point at to.</summary>
        private static IEnumerable<PointF> Arc(PointF center, float radius, float from, float to, bool includeEnd)
        {
            int steps = Math.Max(2, (int)Math.Ceiling(Math.Abs(to - from) / 360 * ArcSteps));
            int last = includeEnd ? steps : steps - 1;
            for (int i = 0; i <= last; i++)
            {
                double radian = (from + (to - from) * i / steps) * Math.PI / 180;
                yield return new PointF(center.X + (float)(radius * Math.Cos(radian)), center.Y + (float)(radius * Math.Sin(radian)));
            }
        }

        private static PointF Rotate(PointF offset, float angle, PointF center)
        {
            double radian = angle * Math.PI / 180;
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);
            return new PointF(center.X + (float)(offset.X * cos - offset.Y * sin), center.Y + (float)(offset.X * sin + offset.Y * cos));
        }

        /// <summary>The point moved by distance away from center.</summary>
        private static PointF Away(PointF point, PointF center, float distance)
        {
            double dx = point.X - center.X;
            double dy = point.Y - center.Y;
            double length = Math.Sqrt(dx * dx + dy * dy);
            return length < 1e-6 ? point : new PointF((float)(point.X + dx / length * distance), (float)(point.Y + dy / length * distance));
        }
    }
}
