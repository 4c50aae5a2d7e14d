namespace SysaLix.EasyCanvas
{
    /// <summary>How a point is tested against an object.</summary>
    public enum Method
    {
        /// <summary>Inside or on the outline of the object's geometry.</summary>
        Geometry,

        /// <summary>Inside the object's bounding box.</summary>
        MinimumBounding,
    }
}
