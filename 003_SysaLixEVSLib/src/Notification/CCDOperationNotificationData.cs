/*
 * Notification that the camera at CcdIndex was added or deleted, per OperationType.
 */
using SysaLix.EVSCore.Notification;
using System;

namespace SysaLix.EVSLib.Notification
{
    public class CCDOperationNotificationData : INotificationData
    {
        public enum OperationType
        {
            ADD,
            DELETE,
        }

        public int CcdIndex { get; set; }

        public OperationType Type { get; set; }

    }
}
