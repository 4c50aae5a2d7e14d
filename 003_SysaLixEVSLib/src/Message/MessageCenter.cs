/*
 * MessageCenter is a process-wide lazy singleton that queues notification messages and shows them
 * on a dedicated thread. Success, Error, Info, Warn and Send build a MessageEventArgs and enqueue
 * it without waiting. The thread started by Init takes each message from the queue and passes it
 * to Show on every registered provider. The constructor runs Init while the provider dictionary is
 * still empty, so a DefaultMessageProvider is always present, and providers added through Register
 * receive messages alongside it. Dispose cancels the consumer loop and disposes the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SysaLix.EVSLib.ConcurrentCollection;

namespace SysaLix.EVSLib.Message
{
    /// <summary>
    /// 消息中心
    /// </summary>
    public class MessageCenter : IDisposable
    {
        /// <summary>
        /// 大单例
        /// </summary>
        private static readonly Lazy<MessageCenter> _lazyInstance = new Lazy<MessageCenter>(() => new MessageCenter());
        /// <summary>
        /// 大单例
        /// </summary>
        public static MessageCenter Instance => _lazyInstance.Value;
        /// <summary>
        /// 消息提供者集合
        /// </summary>
        private ConcurrentDictionary<string, IMessageProvider> _messageProviders = new ConcurrentDictionary<string, IMessageProvider>();

        /// <summary>
        /// 控制台消息消费间隔
        /// </summary>
        private const int ConsumeInterval = 200;

        private SemaphoreSlimQueueWorker<MessageEventArgs> _notifyMessageQueue;
        private CancellationTokenSource _cancellationToken;
        private bool _isInit = false;
        private bool _disposed = false;
        private string _gcMessage;

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public MessageCenter()
        {
            // Init runs during construction, so the consumer thread is already running when
            // Instance is first read.
            Init();
        }

        /// <summary>
        /// 注册消息提供者
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public bool Register<T>() where T : IMessageProvider
        {
            var type = typeof(T);
            string key = type.FullName;
            // Providers are keyed by the type's full name. Registering the same type a second time
            // returns false and creates no instance.
            if (_messageProviders.ContainsKey(key))
            {
                return false;
            }
            var messageProvider = (IMessageProvider)Activator.CreateInstance(type);
            // TryAdd can still return false if another thread adds the same key between the check
            // and this call. In that case the new instance is dropped.
            return _messageProviders.TryAdd(key, messageProvider);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Dispose resets _isInit to false. A later Init call therefore builds a new queue, a
            // new token source and a new consumer thread.
            if (_isInit)
            {
                return;
            }
            if (_messageProviders.IsEmpty)
            {
                var defaultMessageProvider = new DefaultMessageProvider();
                _messageProviders.TryAdd(defaultMessageProvider.GetType().FullName, defaultMessageProvider);
            }
            _notifyMessageQueue = new SemaphoreSlimQueueWorker<MessageEventArgs>();
            _cancellationToken = new CancellationTokenSource();
            // A Thread created with default settings is a foreground thread. It keeps the process
            // alive until the loop sees cancellation.
            _monitorThread = new Thread(ConsumeMessageAsync);
            _monitorThread.Start();
            _isInit = true;
        }

        private Thread _monitorThread;

        /// <summary>
        /// 开启线程消费消息队列
        /// </summary>
        private void ConsumeMessageAsync()
        {
            while (!_cancellationToken.IsCancellationRequested)
            {
                if (_cancellationToken.Token.IsCancellationRequested)
                {
                    return;
                }
                // The token and ConsumeInterval are passed to Take, so each wait is bounded and
                // the loop comes back to the cancellation check. A message is handled only when
                // Take returns true.
                if (_notifyMessageQueue.Take(out var message, _cancellationToken.Token, ConsumeInterval))
                {
                    // Exceptions from any provider are swallowed so the consumer thread keeps
                    // running. If one provider throws, the providers after it in that pass do not
                    // receive the message.
                    try
                    {
                        foreach (var item in _messageProviders.Values)
                        {
                            item?.Show(message);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 产生消息
        /// </summary>
        /// <param name="message"></param>
        private void ProduceMessage(MessageEventArgs message)
        {
            // Producers only enqueue. Display happens later on the consumer thread, so callers are
            // never blocked by a provider's Show.
            _notifyMessageQueue.Add(message);
        }

        #region 消息堆栈

        /// <summary>
        /// The ScreenLocationType overloads resolve a point on the primary screen through
        /// GetScreenLocation and then delegate to the Point overload.
        /// </summary>
        public void Success(string title, MessageMode mode, ScreenLocationType location)
        {
            Success(title, mode, GetScreenLocation(location));
        }

        /// <summary>
        /// When location is omitted it is default(Point), which is (0,0).
        /// </summary>
        public void Success(string title, MessageMode mode, Point location = default)
        {
            MessageEventArgs message = new MessageEventArgs()
            {
                Title = title,
                Location = location,
                Type = MessageType.Success,
                Mode = mode,
            };
            ProduceMessage(message);
        }

        public void Error(string title, MessageMode mode, ScreenLocationType location, Exception error = null)
        {
            Error(title, mode, GetScreenLocation(location), error);
        }

        /// <summary>
        /// Error is the only helper that carries an exception, and the only one whose mode is
        /// optional with a MessageMode.Default fallback.
        /// </summary>
        public void Error(string title, MessageMode mode = MessageMode.Default, Point location = default, Exception error = null)
        {
            MessageEventArgs message = new MessageEventArgs()
            {
                Title = title,
                Location = location,
                Type = MessageType.Error,
                Mode = mode,
                Error = error,
            };
            ProduceMessage(message);
        }

        public void Info(string title, MessageMode mode, ScreenLocationType location)
        {
            Info(title, mode, GetScreenLocation(location));
        }

        public void Info(string title, MessageMode mode, Point location = default)
        {
            MessageEventArgs message = new MessageEventArgs()
            {
                Title = title,
                Location = location,
                Type = MessageType.Info,
                Mode = mode,
            };
            ProduceMessage(message);
        }

        public void Warn(string title, MessageMode mode, ScreenLocationType location)
        {
            Warn(title, mode, GetScreenLocation(location));
        }

        public void Warn(string title, MessageMode mode, Point location = default)
        {
            MessageEventArgs message = new MessageEventArgs()
            {
                Title = title,
                Location = location,
                Type = MessageType.Warn,
                Mode = mode,
            };
            ProduceMessage(message);
        }

        /// <summary>
        /// Send lets the caller choose the MessageType directly. It sets no Error.
        /// </summary>
        public void Send(string title, MessageType type, MessageMode mode, Point location = default)
        {
            MessageEventArgs message = new MessageEventArgs()
            {
                Title = title,
                Location = location,
                Type = type,
                Mode = mode,
            };
            ProduceMessage(message);
        }

        #endregion

        /// <summary>
        /// 获取屏幕位置
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Point GetScreenLocation(ScreenLocationType type)
        {
            var screenBounds = Screen.PrimaryScreen.Bounds;
            // Unmatched enum values keep this fallback, 20 pixels in from the width and height. On
            // a 1920x1080 screen the fallback is (1900, 1060).
            var defaultLocation = new Point(screenBounds.Width - 20, screenBounds.Height - 20);
            //偏移距离
            int[] offset = { 20, 30 };
            switch (type)
            {
                case ScreenLocationType.TopLeft:
                    defaultLocation.X = screenBounds.Left + offset[0];
                    defaultLocation.Y = screenBounds.Top + offset[1];
                    break;
                case ScreenLocationType.TopRight:
                    defaultLocation.X = screenBounds.Right - offset[0];
                    defaultLocation.Y = screenBounds.Top + offset[1];
                    break;
                case ScreenLocationType.TopCenter:
                    // The X value is the screen centre minus 150. For a width of 1920 it is 960 -
                    // 150 = 810, with Y = 30.
                    defaultLocation.X = screenBounds.Width / 2 - 150;
                    defaultLocation.Y = screenBounds.Top + offset[1];
                    break;
                case ScreenLocationType.MiddleCenter:
                    // Both axes subtract offset[0] (20) from the centre. A 1920x1080 screen gives
                    // (940, 520).
                    defaultLocation.X = screenBounds.Width / 2 - offset[0];
                    defaultLocation.Y = screenBounds.Height / 2 - offset[0];
                    break;
                case ScreenLocationType.BottomLeft:
                    defaultLocation.X = screenBounds.Left + offset[0];
                    defaultLocation.Y = screenBounds.Bottom - offset[1];
                    break;
                case ScreenLocationType.BottomRight:
                    // Right and Bottom are used here, where the fallback uses Width and Height. On
                    // 1920x1080 this gives (1900, 1050).
                    defaultLocation.X = screenBounds.Right - offset[0];
                    defaultLocation.Y = screenBounds.Bottom - offset[1];
                    break;
                case ScreenLocationType.BottomCenter:
                    defaultLocation.X = screenBounds.Width / 2 - 150;
                    defaultLocation.Y = screenBounds.Bottom - offset[1];
                    break;
                default:
                    break;
            }
            return defaultLocation;
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The _disposed flag makes repeated calls harmless. The same cleanup runs whether
            // disposal comes from Dispose or from the finalizer.
            if (!_disposed)
            {
                if (disposing)
                {
                    // _gcMessage only records which path triggered the release: an explicit
                    // Dispose or the finalizer.
                    _gcMessage = "对象正常释放";
                }
                else
                {
                    _gcMessage = "对象被GC自动释放";
                }
                // 释放托管资源         
                _cancellationToken?.Cancel();
                // The queue is disposed after cancellation is requested, so the consumer loop is
                // signalled to stop before the queue goes away.
                _notifyMessageQueue?.Dispose();
                _disposed = true;
                // Clearing _isInit lets Init start a fresh queue and thread after disposal.
                _isInit = false;
            }
        }


        /// <summary>
        /// 析构函数
        /// </summary>
        ~MessageCenter()
        {
            // The finalizer passes false, but the same cancel-and-dispose steps still run.
            Dispose(false);
        }

        #endregion
    }
}
