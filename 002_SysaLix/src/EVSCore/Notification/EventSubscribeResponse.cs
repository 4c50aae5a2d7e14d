using System;
using System.Threading;

namespace SysaLix.EVSCore.Notification
{
    /// <summary>
    /// One subscription, as Subcribe returns it; hand it to UnSubscribe to end it.
    /// </summary>
    public class EventSubscribeResponse
    {
        private readonly Action<object> _handler;
        private readonly SynchronizationContext _context;

        internal EventSubscribeResponse(Type dataType, Action<object> handler, SynchronizationContext context)
        {
            DataType = dataType;
            _handler = handler;
            _context = context;
        }

        /// <summary>
        /// The notification type subscribed to.
        /// </summary>
        public Type DataType { get; }

        /// <summary>
        /// Runs the handler; on the subscriber's thread context when it subscribed for one.
        /// </summary>
        internal void Invoke(object data)
        {
            if (_context != null && SynchronizationContext.Current != _context)
            {
                _context.Send(x => _handler(x), data);
            }
            else
            {
                _handler(data);
            }
        }
    }
}
