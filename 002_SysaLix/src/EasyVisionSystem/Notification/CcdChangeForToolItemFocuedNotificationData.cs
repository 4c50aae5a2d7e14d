using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.Notification
{
    /// <summary>
    /// 当检测流程列表中的项目获得焦点，CCD发生变化的通知内容
    /// </summary>
    public class CcdChangeForToolItemFocuedNotificationData : INotificationData
    {
        /// <summary>
        /// CCD图像
        /// </summary>
        public int CcdIndex { get; set; }
    }
}
