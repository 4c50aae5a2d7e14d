/*
 * Event payload for one message: title, details, type, a location point, mode flags, a timestamp
 * and an optional exception.
 */
using System;
using System.Drawing;

namespace SysaLix.EVSLib.Message
{
    public class MessageEventArgs : EventArgs
    {
        public string Title { get; set; }

        public string Details { get; set; }

        public MessageType Type { get; set; }

        public Point Location { get; set; }

        public MessageMode Mode { get; set; } = MessageMode.Default;

        /// <summary>
        /// Set to local time when the object is created, unless it is overwritten.
        /// </summary>
        public DateTime MessageTime { get; set; } = DateTime.Now;

        public Exception Error{ get; set; }
    }
}
