/*
 * Notification payload that carries a single integer RoiIndex to subscribers.
 */
using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.Notification
{
    public class ToolInputConditionRefreshEventNotificationData : INotificationData
    {
        public int RoiIndex { get; set; }
    }
}
