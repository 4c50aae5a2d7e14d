namespace SysaLix.EVSCore.Notification.Data
{
    /// <summary>
    /// A detection event about a whole part.
    /// </summary>
    public class ObjectDetectionEventNotificationData : INotificationData
    {
        public ObjectDetectionEventNotificationType EventType { get; set; }

        /// <summary>
        /// The part's sequence number.
        /// </summary>
        public long Sequence { get; set; }
    }
}
