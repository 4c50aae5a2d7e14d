using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.Notification
{
    /// <summary>
    /// Roi绘制失败通知内容
    /// </summary>
    public class RoiToolDrawCancelEventNotificationData : INotificationData
    {
        /// <summary>
        /// 发出通知的绘图控件
        /// </summary>
        public IAlgorithmTool AlgorithmTool { get; set; }
    }
}
