namespace SysaLix.EVSCore.Notification
{
    /// <summary>
    /// Marks a class as data that EventNotificationCenter carries to its subscribers.
    /// </summary>
    public interface INotificationData
    {
    }
}
