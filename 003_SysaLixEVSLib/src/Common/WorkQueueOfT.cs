using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using SysaLix.Log;

namespace SysaLix.EVSLib.Common
{
    /// <summary>
    /// A queue whose items are handed, one at a time and in order, to the UserWork handlers.
    /// Synchronous: handled inside EnqueueItem on the caller's thread; otherwise on a thread-pool
    /// worker that runs while items are waiting.
    /// </summary>
    public class WorkQueue<T>
    {
        public class EnqueueEventArgs : EventArgs
        {
            public EnqueueEventArgs(T item)
            {
                Item = item;
            }

            public T Item { get; }
        }

        private readonly ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();
        private readonly bool _synchronous;
        private int _draining;

        public WorkQueue(bool synchronous)
        {
            _synchronous = synchronous;
        }

        public event UserWorkEventHandler<T> UserWork;

        public int Count => _queue.Count;

        public void EnqueueItem(T item)
        {
            if (_synchronous)
            {
                OnUserWork(item);
                return;
            }

            _queue.Enqueue(item);
            if (Interlocked.CompareExchange(ref _draining, 1, 0) == 0)
            {
                Task.Run(Drain);
            }
        }

        private void Drain()
        {
            while (true)
            {
                while (_queue.TryDequeue(out T item))
                {
                    OnUserWork(item);
                }
                Interlocked.Exchange(ref _draining, 0);
                // An item enqueued after the last TryDequeue but before the flag was cleared would
                // otherwise wait for the next EnqueueItem.
                if (_queue.IsEmpty || Interlocked.CompareExchange(ref _draining, 1, 0) != 0)
                {
                    return;
                }
            }
        }

        private void OnUserWork(T item)
        {
            try
            {
                UserWork?.Invoke(this, new EnqueueEventArgs(item));
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("WorkQueue UserWork Error", ex);
            }
        }
    }
}
