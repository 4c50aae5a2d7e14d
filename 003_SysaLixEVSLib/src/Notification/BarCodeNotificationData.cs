/*
 * Notification with a read barcode, its validity, whether detection continues, and a message.
 */
using SysaLix.EVSCore.Notification;

namespace SysaLix.EVSLib.Notification
{
    public class BarCodeNotificationData : INotificationData
    {
        public string BarCode { get; set; }
        public bool Valid { get; set; }
        public bool ContinueToDetect { get; set; }
        public string Message { get; set; }
    }
}
