using System.Drawing;

namespace SysaLix.Geometry
{
    public static class OtherUtility
    {
        /// <summary>
        /// Finds, among points, the farthest from and the nearest to the infinite line through
        /// line[0] and line[1]. Element 0 is the farthest, element 1 the nearest; on ties the
        /// first such point wins. Returns an empty array when points is empty.
        /// </summary>
        public static PointToLineInfo[] GetMaxAndMinPointToLine(PointF[] line, PointF[] points)
        {
            if (points == null || points.Length == 0)
            {
                return new PointToLineInfo[0];
            }

            int maxIndex = 0, minIndex = 0;
            double maxDistance = double.MinValue, minDistance = double.MaxValue;
            for (int i = 0; i < points.Length; i++)
            {
                double distance = DistanceUtility.GetDistance4Point2Line(points[i], line[0], line[1]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    maxIndex = i;
                }
                if (distance < minDistance)
                {
                    minDistance = distance;
                    minIndex = i;
                }
            }

            return new[]
            {
                new PointToLineInfo { Point = points[maxIndex], Petal = PointUtility.GetPedal(points[maxIndex], line[0], line[1]) },
                new PointToLineInfo { Point = points[minIndex], Petal = PointUtility.GetPedal(points[minIndex], line[0], line[1]) }
            };
        }
    }
}
