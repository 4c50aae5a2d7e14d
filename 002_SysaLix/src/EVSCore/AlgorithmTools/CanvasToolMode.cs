namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// What a tool's region is for. The files spell the same role several ways; each spelling is
    /// an alias of one value.
    /// </summary>
    public enum CanvasToolMode
    {
        /// <summary>The detection region.</summary>
        Roi = 0,
        ROI = Roi,
        RoiData = Roi,
        RectangleForDetect = Roi,
        Operatable = Roi,
        AllowRotations = Roi,
        ImageLocator2 = Roi,

        /// <summary>The region searched for the target.</summary>
        Search = 1,
        SearchRoi = Search,
        RectangleForSearch = Search,
        AutoRoi = Search,
        Auto = Search,

        /// <summary>An area left out of the detection.</summary>
        Mask = 2,
        MaskAreas = Mask,
        RestrictedAreasOrAreas = Mask,
        RectangleForMask = Mask,

        /// <summary>A region that shows a result.</summary>
        Result = 3,
        RectangleForResult = Result,

        /// <summary>A region used when running on the reference image.</summary>
        ReferenceImageRun = 4,
    }
}
