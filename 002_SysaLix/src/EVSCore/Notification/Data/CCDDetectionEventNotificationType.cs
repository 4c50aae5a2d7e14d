namespace SysaLix.EVSCore.Notification.Data
{
    public enum CCDDetectionEventNotificationType
    {
        /// <summary>
        /// One CCD has judged its images of the part.
        /// </summary>
        CCDDetected = 0,
    }
}
