using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.Notification
{
    /// <summary>
    /// Roi绘制完成通知内容
    /// </summary>
    public class RoiToolDrawFinishedEventNotificationData : INotificationData
    {
        /// <summary>
        /// 发出通知的绘图控件
        /// </summary>
        public IAlgorithmTool AlgorithmTool { get; set; }
        /// <summary>
        /// 当前ROI参数
        /// </summary>
        public CanvasToolInfo CanvasToolInfo { get; set; }

    }
}
