using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.Notification
{
    /// <summary>
    /// Roi绘制开始通知内容
    /// </summary>
    public class RoiToolDrawBeginEventNotificationData : INotificationData
    {
        /// <summary>
        /// 发出通知的绘图控件
        /// </summary>
        public IAlgorithmTool AlgorithmTool { get; set; }
        /// <summary>
        /// 当前ROI参数
        /// </summary>
        public CanvasToolInfo NewToolInfo { get; set; }
        /// <summary>
        /// 最后一次ROI参数
        /// </summary>
        public CanvasToolInfo PrevToolInfo { get; set; }
    }
}
