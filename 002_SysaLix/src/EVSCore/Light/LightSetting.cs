namespace SysaLix.EVSCore.Light
{
    /// <summary>
    /// One light channel used by a camera config while it captures.
    /// </summary>
    public class LightSetting
    {
        public int Channel { get; set; }

        public int Brightness { get; set; }

        /// <summary>
        /// Time in ms the light needs after switching on before the capture.
        /// </summary>
        public int Delay { get; set; }

        /// <summary>
        /// True to leave the light on after the capture.
        /// </summary>
        public bool KeepOnLighting { get; set; }
    }
}
