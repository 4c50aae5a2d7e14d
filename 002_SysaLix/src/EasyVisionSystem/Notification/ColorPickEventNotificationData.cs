using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.Notification
{
    /// <summary>
    /// 颜色采样事件通知内容
    /// </summary>
    class ColorPickEventNotificationData : INotificationData
    {
        //业务控件
        public IAlgorithmTool AlgorithmTool { get; set; }
        //采样容器
        public IColorPickUpInfo ColorPickInfo { get; set; }
        //采样事件类型
        public ColorPickEventType EventType { get; set; }
    }
}
