using System;
using System.Drawing;
using Newtonsoft.Json;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// The result of a position-correction tool: its reference point and the 3×3 matrix that maps
    /// the reference position onto the part's current position, stored column by column as the
    /// correction tools write it (translation at 6 and 7): x' = m0·x + m3·y + m6, y' = m1·x + m4·y + m7.
    /// </summary>
    public class PositionCorrectionInfo
    {
        public PointF ReferencePoint { get; set; }

        public float[] TransformMatrix { get; set; }

        /// <summary>The rotation of the matrix in degrees.</summary>
        [JsonIgnore]
        public float Angle => TransformMatrix == null || TransformMatrix.Length < 2
            ? 0f
            : (float)(Math.Atan2(TransformMatrix[1], TransformMatrix[0]) * 180.0 / Math.PI);

        /// <summary>A point mapped through the matrix; the point itself when there is none.</summary>
        public PointF Transform(PointF point)
        {
            if (TransformMatrix == null || TransformMatrix.Length < 8)
            {
                return point;
            }
            float[] m = TransformMatrix;
            return new PointF(m[0] * point.X + m[3] * point.Y + m[6], m[1] * point.X + m[4] * point.Y + m[7]);
        }
    }
}
