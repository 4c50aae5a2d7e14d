using SysaLix.EVSCore.Peripheral;

namespace SysaLix.EVSCore.ZoomLens
{
    /// <summary>
    /// The zoom lens of a camera config and the position it moves to for the capture.
    /// </summary>
    public class ZoomLensSetting
    {
        public string Id { get; set; }

        public PeripheralModel Model { get; set; }

        public int Position { get; set; }

        /// <summary>
        /// Longest wait in ms for the lens to reach Position.
        /// </summary>
        public int TimeoutInMs { get; set; } = 3000;
    }
}
