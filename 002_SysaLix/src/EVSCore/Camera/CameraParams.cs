namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// The image parameters written to a camera before it captures.
    /// </summary>
    public class CameraParams
    {
        public float ExposureInUs { get; set; }

        public float Gain { get; set; }

        /// <summary>
        /// Gamma per channel; the first value is the one written to the camera.
        /// </summary>
        public float[] Gamma { get; set; } = new float[] { 1f };

        public int DigitalShift { get; set; }
    }
}
