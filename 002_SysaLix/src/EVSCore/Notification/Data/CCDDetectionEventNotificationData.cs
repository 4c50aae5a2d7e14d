namespace SysaLix.EVSCore.Notification.Data
{
    /// <summary>
    /// A detection event about the images of one CCD of a part.
    /// </summary>
    public class CCDDetectionEventNotificationData : INotificationData
    {
        public CCDDetectionEventNotificationType EventType { get; set; }

        public long Sequence { get; set; }

        public int CcdIndex { get; set; }
    }
}
