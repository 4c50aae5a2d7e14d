using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.Notification
{
    /// <summary>
    /// 颜色采样完成通知内容
    /// </summary>
    class PickColorFinishedEventNotificationData : INotificationData
    {
        //采样容器
        public IColorPickUpInfo ColorPickInfo { get; set; }
    }
}
