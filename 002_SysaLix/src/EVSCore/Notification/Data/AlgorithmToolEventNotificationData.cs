using SysaLix.EVSCore.AlgorithmTools;

namespace SysaLix.EVSCore.Notification.Data
{
    /// <summary>
    /// A detection event about one algorithm tool run on a part.
    /// </summary>
    public class AlgorithmToolEventNotificationData : INotificationData
    {
        public AlgorithmToolEventNotificationType EventType { get; set; }

        public long Sequence { get; set; }

        public IAlgorithmTool AlgorithmTool { get; set; }
    }
}
