namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// The datum plane A*x + B*y + C*z + D = 0 of a 3D image, in mm, as the datum-plane tools fit it.
    /// </summary>
    public class DatumPlane
    {
        public float A { get; set; }

        public float B { get; set; }

        public float C { get; set; }

        public float D { get; set; }
    }
}
