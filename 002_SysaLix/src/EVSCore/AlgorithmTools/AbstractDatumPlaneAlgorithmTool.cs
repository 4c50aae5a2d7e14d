using SysaLix.EVSCore.Camera;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>Base of the 3-D tools that fit the datum plane the height tools measure from.</summary>
    public abstract class AbstractDatumPlaneAlgorithmTool : Abstract3DAlgorithmTool
    {
        /// <summary>The plane the last run fitted, in mm.</summary>
        public DatumPlane DatumPlane { get; set; }

        public float ResolutionX { get; set; } = 1;

        public float ResolutionY { get; set; } = 1;

        public float ResolutionZ { get; set; } = 1;

        public int CalculationType { get; set; }
    }
}
