/*
 * Kinds of color-pick notifications: a pick starting, or the picked color info changing.
 */
namespace SysaLix.EasyVisionSystem.Notification
{
    internal enum ColorPickEventType
    {
        BeginPickColor,
        PickColorInfoChanged
    }
}
