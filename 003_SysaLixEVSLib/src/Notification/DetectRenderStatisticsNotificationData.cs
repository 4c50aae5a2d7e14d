/*
 * Detection-render notification: sequence, NG flag, statistics, and an Images2Detect count.
 */
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Project;

namespace SysaLix.EVSLib.Notification
{
    public class DetectRenderStatisticsNotificationData : INotificationData
    {
        public long Sequence { get; set; }
        public bool IsNG { get; set; }
        public Statistics StatisticsInfo { get; set; }
        public int Images2Detect { get; set; }
    }
}
