using System.Drawing;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// A region drawn on the image for a tool. Location is its centre; Angle its rotation in degrees
    /// (clockwise on the image).
    /// </summary>
    public interface IRoiData
    {
        string DisplayName { get; set; }

        PointF Location { get; set; }

        float CenterX { get; }

        float CenterY { get; }

        float Width { get; }

        float Height { get; }

        float Angle { get; }

        /// <summary>The unrotated rectangle of Width × Height around the centre.</summary>
        RectangleF Rectangle { get; }

        PointF TopLeft { get; }

        /// <summary>The axis-aligned rectangle that holds the whole (rotated) region.</summary>
        RectangleF BoundingBox { get; }
    }
}
