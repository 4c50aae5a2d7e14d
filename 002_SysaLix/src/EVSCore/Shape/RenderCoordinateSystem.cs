using SysaLix.Geometry;

namespace SysaLix.EVSCore.Shape
{
    /// <summary>The axes of a coordinate system, drawn from its origin towards its X and Y axis points.</summary>
    public class RenderCoordinateSystem : RenderShape
    {
        public RenderCoordinateSystem()
        {
        }

        public RenderCoordinateSystem(CoordinateSystemInfo coordinateSystemInfo)
        {
            CoordinateSystemInfo = coordinateSystemInfo;
            Location = coordinateSystemInfo.Origin;
            Angle = coordinateSystemInfo.Angle;
        }

        public CoordinateSystemInfo CoordinateSystemInfo { get; set; }
    }
}
