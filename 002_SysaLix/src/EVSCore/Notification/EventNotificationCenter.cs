using System;
using System.Collections.Generic;
using SysaLix.Log;

namespace SysaLix.EVSCore.Notification
{
    /// <summary>
    /// Carries notification data to the handlers subscribed to its type. Delivery is synchronous:
    /// Publish returns once every handler has run. A handler that throws is logged and the others
    /// still run.
    /// </summary>
    public static class EventNotificationCenter
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<Type, List<EventSubscribeResponse>> _subscriptions = new Dictionary<Type, List<EventSubscribeResponse>>();

        /// <summary>
        /// Subscribes handler to data of type T. With onUiThread the handler runs on the
        /// synchronization context of the subscribing thread (the UI thread of a form).
        /// </summary>
        public static EventSubscribeResponse Subcribe<T>(Action<T> handler, bool onUiThread = false) where T : INotificationData
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }
            var context = onUiThread ? System.Threading.SynchronizationContext.Current : null;
            var response = new EventSubscribeResponse(typeof(T), x => handler((T)x), context);
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(T), out var list))
                {
                    list = new List<EventSubscribeResponse>();
                    _subscriptions.Add(typeof(T), list);
                }
                list.Add(response);
            }
            return response;
        }

        /// <summary>
        /// Subscribes and adds the subscription to responses, so that the caller can end all of
        /// its subscriptions at once.
        /// </summary>
        public static void Subcribe<T>(Action<T> handler, ref List<EventSubscribeResponse> responses, bool onUiThread = false) where T : INotificationData
        {
            var response = Subcribe(handler, onUiThread);
            if (responses == null)
            {
                responses = new List<EventSubscribeResponse>();
            }
            responses.Add(response);
        }

        public static void UnSubscribe(params EventSubscribeResponse[] responses)
        {
            if (responses == null)
            {
                return;
            }
            lock (_lock)
            {
                foreach (var response in responses)
                {
                    if (response != null && _subscriptions.TryGetValue(response.DataType, out var list))
                    {
                        list.Remove(response);
                    }
                }
            }
        }

        /// <summary>
        /// Hands data to every handler subscribed to its type, in the order they subscribed.
        /// </summary>
        public static void Publish<T>(T data) where T : INotificationData
        {
            if (data == null)
            {
                return;
            }
            EventSubscribeResponse[] handlers;
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(data.GetType(), out var list) || list.Count == 0)
                {
                    return;
                }
                handlers = list.ToArray();
            }
            foreach (var handler in handlers)
            {
                try
                {
                    handler.Invoke(data);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"通知处理出错({data.GetType().Name}):{ex.Message}", ex);
                }
            }
        }

        /// <summary>
        /// Same as Publish.
        /// </summary>
        public static void Send<T>(T data) where T : INotificationData
        {
            Publish(data);
        }
    }
}
