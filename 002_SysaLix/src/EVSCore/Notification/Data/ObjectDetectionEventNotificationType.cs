namespace SysaLix.EVSCore.Notification.Data
{
    public enum ObjectDetectionEventNotificationType
    {
        /// <summary>
        /// Every CCD has judged the part.
        /// </summary>
        ObjectDetected = 0,
    }
}
