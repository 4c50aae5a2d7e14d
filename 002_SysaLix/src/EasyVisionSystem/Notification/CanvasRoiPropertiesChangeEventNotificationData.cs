using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.Notification
{
    /// <summary>
    /// Roi更新通知内容
    /// </summary>
    public class CanvasRoiPropertiesChangeEventNotificationData : INotificationData
    {
        /// <summary>
        /// 更新内容
        /// </summary>
        public CanvasToolInfo CanvasToolInfo { get; set; }
    }
}
