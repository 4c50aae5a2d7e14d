/*
 * Producer-consumer queue in which a Semaphore counts queued items: Add enqueues and then releases
 * one count, and Take waits for a count and then dequeues. The count starts at 0, so Take blocks
 * until an Add arrives or its timeout runs out. BeforeAdd lets a subclass rewrite an item before
 * it is queued.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using SysaLix.Log;

namespace SysaLix.EVSLib.ConcurrentCollection
{
    public class SemaphoreQueueWorker<T>:IDisposable
    {
        /// <summary>
        /// 信号量大小
        /// </summary>
        public const int MaxSemaphoreCount =Int32.MaxValue;
        /// <summary>
        /// 工作队列
        /// </summary>
        protected IProducerConsumerCollection<T> WorkerQueue;

        /// <summary>
        /// 信号量
        /// </summary>
        protected Semaphore WorkerSemaphore;

        public SemaphoreQueueWorker() : this(new ConcurrentQueue<T>())
        {

        }
        public SemaphoreQueueWorker(string name) : this(new ConcurrentQueue<T>(), name)
        {
        }
        /// <summary>
        /// 工序名称
        /// </summary>
        public string Name { get; set; } = string.Empty;

        public SemaphoreQueueWorker(IProducerConsumerCollection<T> workCollection, string name = "")
        {
            Name = name;
            WorkerQueue = workCollection;
            // With an initial count of 0 and a maximum of Int32.MaxValue, the count follows the
            // number of items added and not yet taken.
            WorkerSemaphore = new Semaphore(0, MaxSemaphoreCount);

        }

        /// <summary>
        /// 添加前处理
        /// </summary>
        /// <param name="item"></param>
        protected virtual void BeforeAdd(ref T item)
        {

        }

        /// <summary>
        /// 增加对象
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual bool Add( T item)
        {
            if ( item==null)
            {
                return false;
            }
            // Runs after the null check, so the hook sees only non-null items and may replace one
            // through ref.
            BeforeAdd(ref item);

            if (WorkerQueue.TryAdd(item) == false)
            {
                return false;
            }

            // Released only after the item is in the queue, so a woken Take finds it there.
            WorkerSemaphore.Release();
            return true;
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <returns></returns>
        public virtual bool Take(out T item,int millisecondsTimeout=-1)
        {
            //获得信号量锁
            if (WorkerSemaphore.WaitOne(millisecondsTimeout))
            {
                // False here means a count was taken but the queue was empty, for example after
                // Dispose drained it; item is then default.
                if(WorkerQueue.TryTake(out  item)==false)
                {
                    return false;
                }
                return true;
            }
       
            // Reached on timeout; -1 waits without limit.
            item = default(T);
            return false;
        }

        /// <summary>
        /// 释放内存
        /// </summary>
        public virtual void Dispose()
        {
            if (WorkerQueue == null)
            {
                return;
            }

            // Drains and disposes the queued items, leaving the semaphore count as it is and the
            // semaphore undisposed.
            while (WorkerQueue.Count > 0)
            {
                if (WorkerQueue.TryTake(out T item))
                {
                    (item as IDisposable)?.Dispose();
                }
            }
           
        }
    }
}
