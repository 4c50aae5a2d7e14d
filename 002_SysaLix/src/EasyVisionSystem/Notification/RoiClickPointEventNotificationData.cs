using SysaLix.EVSCore.Notification;
using System.Drawing;
using System.Drawing.Imaging;

namespace SysaLix.EasyVisionSystem.Notification
{
    /// <summary>
    /// 选中颜色后的通知内容
    /// </summary>
    public class RoiClickPointEventNotificationData : INotificationData
    {
        /// <summary>
        /// 颜色值
        /// </summary>
        public Color PointColor { get; set; }
        /// <summary>
        /// 图像点位
        /// </summary>
        public PointF Point { get; set; }
        /// <summary>
        /// 图像格式
        /// </summary>
        public PixelFormat ColorPixelFormat { get; set; }
    }
}
