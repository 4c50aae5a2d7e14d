using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.Notification
{
    /// <summary>
    /// ROI工具被选中事件通知内容
    /// </summary>
    public class RoiToolSelectedEventNotificationData : INotificationData
    {
        /// <summary>
        /// 当前ROI参数
        /// </summary>
        public CanvasToolInfo RoiToolInfo { get; set; }
    }
}
