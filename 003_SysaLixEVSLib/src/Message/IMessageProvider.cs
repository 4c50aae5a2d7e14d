/*
 * Defines the screen positions, message kinds and delivery modes for messages, and the disposable
 * provider interface that reports its mode and shows a message.
 */
using System;

namespace SysaLix.EVSLib.Message
{

    public enum ScreenLocationType
    {
        TopLeft,
        TopRight,
        TopCenter,
        MiddleCenter,
        BottomLeft,
        BottomRight,
        BottomCenter
    }

    public enum MessageType
    {
        Success,
        Error,
        Warn,
        Info
    }

    /// <summary>
    /// The members overlap bitwise. WindowControl equals Default (1), Toast is 3, ToolTip is 5,
    /// DataBase is 6 and LoginExpire is 153. So Toast.HasFlag(MessageBox) is true, while
    /// MessageBox.HasFlag(Toast) is false.
    /// </summary>
    [Flags]
    public enum MessageMode
    {
        Default = 1,
        WindowControl = Default,
        MessageBox = 1 << 1,
        Toast = 1 << 1 | 1,
        ListView = 1 << 2,
        ToolTip = 1 << 2 | 1,
        DataBase = 1 << 2 | 1 << 1,
        LoginExpire = 1 << 7 | 1 << 4 | 1 << 3 | 1
    }

    public interface IMessageProvider : IDisposable
    {
        MessageMode Mode { get; }
        void Show(MessageEventArgs message);
    }
}
