using SysaLix.EVSCore.Notification;

namespace SysaLix.EVSLib.Notification
{
    /// <summary>
    /// 产品检测结果丢弃事件参数
    /// </summary>
    public class ProjectDetectionDiscardEventNotificationData : INotificationData
    {
        /// <summary>
        /// 序列数
        /// </summary>
        public long Sequence { get; set; }

        /// <summary>
        /// 相机索引
        /// </summary>
        public int CCDIndex { get; set; }
    }
}
