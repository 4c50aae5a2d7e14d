using System;

namespace SysaLix.EVSLib.Cameras
{
    /// <summary>
    /// Raised by CameraCaptureImageMgr after a captured image was queued for a CCD.
    /// </summary>
    public class FetchImageResultEventArgs : EventArgs
    {
        public int CcdIndex { get; set; }
    }
}
