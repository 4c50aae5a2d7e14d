/*
 * Message provider whose Show drops null messages and messages that do not match its fixed Mode.
 */
using System;

namespace SysaLix.EVSLib.Message
{
    public class DefaultMessageProvider : IMessageProvider, IDisposable
    {
        public void Show(MessageEventArgs message)
        {
            if (null == message)
                return;
            // A message passes only if its Mode contains every bit set in this provider's Mode,
            // which is Default.
            if ((message.Mode & this.Mode) != this.Mode)
                return;
        }

        public MessageMode Mode { get; } = MessageMode.Default;

        public void Dispose()
        {
        }
    }
}
