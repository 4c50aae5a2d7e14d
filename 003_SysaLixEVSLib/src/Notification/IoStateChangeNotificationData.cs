/*
 * IO change notification: the changed port items, plus a raw bit array, an IO mode and an
 * extension card number.
 */
using SysaLix.EVSCore.Notification;
using System.Collections.Generic;
using System.Linq;
using SysaLix.EVSCore.IOController;
namespace SysaLix.EVSLib.Notification
{
    /// <summary>
    /// IO状态改变通知
    /// </summary>
    public class IoStateChangeNotificationData : INotificationData
    {
        /// <summary>
        /// Starts empty, so HaveChanged is false and ToString returns just "Ports:" until items are
        /// added.
        /// </summary>
        public List<IoPortItem> PortItems { get; set; } = new List<IoPortItem>();

        /// <summary>
        /// 获取IO状态是否发生改变
        /// </summary>
        public bool HaveChanged { get { return PortItems.Count > 0; } }

        public bool[] IoBitArray { get; set; }
        public int IoMode { get; set; }
        public int ExtendCardNo { get; set; }

        public override string ToString()
            => "Ports:" + string.Join("；", PortItems.Select(x => x.ToString()));
    }
}
