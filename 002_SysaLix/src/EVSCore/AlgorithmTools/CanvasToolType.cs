namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// The shape of a tool's region on the canvas. The files spell the same shape several ways;
    /// each spelling is an alias of one value.
    /// </summary>
    public enum CanvasToolType
    {
        GraspLine = 0,
        LineGrasp = GraspLine,
        GraspLineRoi = GraspLine,

        GraspPoint = 1,
        PointGrasp = GraspPoint,

        GraspCircle = 2,
        CircleGrasp = GraspCircle,

        /// <summary>An upright rectangle.</summary>
        FixedSizeRect = 3,
        Rectangle = FixedSizeRect,
        SetRect = FixedSizeRect,
        SetRectRoi = FixedSizeRect,
        PositiveRectAfterTune = FixedSizeRect,

        RotatedRect = 4,
        RotatedRectangle = RotatedRect,
        RotateRectangle = RotatedRect,

        RectMask = 5,
        RectangleMask = RectMask,

        DirectedRect = 6,

        Line = 7,
        SetLine = Line,

        Circle = 8,
        Ellipse = 9,
        Point = 10,
        Polygon = 11,
        Sector = 12,

        Ring = 13,
        CircleAnnulus = Ring,

        Text = 14,
        Quadrangle = 15,
        ConnectedArea = 16,
    }
}
