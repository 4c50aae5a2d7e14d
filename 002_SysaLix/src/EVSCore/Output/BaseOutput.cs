using SysaLix.EVSCore.Notification.Data;

namespace SysaLix.EVSCore.Output
{
    /// <summary>
    /// A way of sending detection results out (IO, PLC, file...). Each subclass is created with its
    /// parameterless constructor and subscribed to the three detection events; it overrides those
    /// it handles.
    /// </summary>
    public abstract class BaseOutput
    {
        public virtual void OnObjectDetectionEventHandler(ObjectDetectionEventNotificationData e)
        {
        }

        public virtual void OnCCDDetectionEventHandler(CCDDetectionEventNotificationData e)
        {
        }

        public virtual void OnAlgorithmToolEventHandler(AlgorithmToolEventNotificationData e)
        {
        }
    }
}
