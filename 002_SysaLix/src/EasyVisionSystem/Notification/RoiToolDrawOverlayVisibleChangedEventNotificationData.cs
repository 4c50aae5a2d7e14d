using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.Notification
{
    /// <summary>
    /// Roi绘制结果图层显示状态变更通知内容
    /// </summary>
    public class RoiToolDrawOverlayVisibleChangedEventNotificationData : INotificationData
    {
        /// <summary>
        /// 发出通知的绘图控件
        /// </summary>
        public IAlgorithmTool AlgorithmTool { get; set; }
        /// <summary>
        /// 显示状态
        /// </summary>
        public bool Visible { get; set; }
    }
}
