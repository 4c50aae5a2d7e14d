using System.Drawing;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// How a connected-area region is traced: from the seed point Location, the pixels within
    /// GrayTolerance of its gray, a vertex every PointsInterval contour pixels, vertices within
    /// MergeError of the outline merged, and the polygon moved outwards by Offset.
    /// </summary>
    public class ConnectedAreaParams
    {
        public ConnectedAreaParams()
        {
        }

        public ConnectedAreaParams(Point location, int grayTolerance, int pointsInterval, float mergeError, float offset)
        {
            Location = location;
            GrayTolerance = grayTolerance;
            PointsInterval = pointsInterval;
            MergeError = mergeError;
            Offset = offset;
        }

        public Point Location { get; set; }

        public int GrayTolerance { get; set; } = 20;

        public int PointsInterval { get; set; } = 5;

        public float MergeError { get; set; } = 2f;

        public float Offset { get; set; }
    }
}
