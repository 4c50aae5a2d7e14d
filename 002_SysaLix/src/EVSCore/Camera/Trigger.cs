namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// How a camera config is triggered and which IO channels go with its captures.
    /// </summary>
    public class Trigger
    {
        /// <summary>
        /// True when the camera is triggered by a signal on one of its lines.
        /// </summary>
        public bool IsHardTrigger { get; set; }

        public bool IsSoftwareTrigger => !IsHardTrigger;

        public TriggerSource TriggerSource { get; set; } = TriggerSource.Software;

        /// <summary>
        /// The IO input that starts a capture of this CCD.
        /// </summary>
        public int InputChannel { get; set; }

        public int TriggerDelayInUs { get; set; }

        public int FetchTimeoutInMs { get; set; } = 1000;

        /// <summary>
        /// The IO output signalled once the camera has been triggered; -1 for none.
        /// </summary>
        public int OutputChannelAfterCameraReady { get; set; } = -1;

        /// <summary>
        /// The IO output signalled once the images have been fetched; -1 for none.
        /// </summary>
        public int OutputChannelAfterFetchingImage { get; set; } = -1;
    }
}
