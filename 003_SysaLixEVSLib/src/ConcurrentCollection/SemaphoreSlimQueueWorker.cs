/*
 * Producer-consumer queue that pairs an IProducerConsumerCollection with a SemaphoreSlim counting
 * queued items, plus one lock shared by Add, Take, Count and Clear. Add enqueues under the lock
 * and then releases one count. Take waits for a count, with an optional timeout and
 * CancellationToken, then dequeues under the lock. Cancellation and disposal errors are swallowed
 * and reported as false. The non-generic class is the same queue over byte.
 */
using SysaLix.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace SysaLix.EVSLib.ConcurrentCollection
{
    /// <summary>
    /// 轻量级信号量
    /// SemaphoreSlimQueueWorker本身就是可以被多线程操作的，不需要自己管理资源，除非特殊需要
    /// 如果涉及GUI操作建议使用后台线程
    /// </summary>
    public class SemaphoreSlimQueueWorker: SemaphoreSlimQueueWorker<byte>
    {
        /// <summary>
        /// Chains to the generic parameterless constructor, which gives a
        /// ConcurrentQueue&lt;byte&gt; and an empty name.
        /// </summary>
        public SemaphoreSlimQueueWorker()
        {

        }
    }
    /// <summary>
    /// SemaphoreSlimQueueWorker本身就是可以被多线程操作的，不需要自己管理资源，除非特殊需要
    /// 如果涉及GUI操作建议使用后台线程
    /// </summary>
    public class SemaphoreSlimQueueWorker<T>:IDisposable
    {
        /// <summary>
        /// 信号量最大值
        /// </summary>
        public const int MaxSemaphoreCount = Int32.MaxValue;
        /// <summary>
        /// 工作队列
        /// </summary>
        protected IProducerConsumerCollection<T> WorkerQueue;

        /// <summary>
        /// 轻量级信号量
        /// 当线程数量小于11的时候优先
        /// </summary>
        protected SemaphoreSlim WorkerSemaphore;

        readonly object _lock = new object();
        public SemaphoreSlimQueueWorker() : this(new ConcurrentQueue<T>(),"")
        {
        }
        public SemaphoreSlimQueueWorker(string name) : this(new ConcurrentQueue<T>(), name)
        {
        }
        /// <summary>
        /// 工序名称
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// 工作队列计数
        /// </summary>
        public int Count 
        {
            get {

                // Read under the lock so it cannot interleave with the drain loop in Clear.
                lock (_lock)
                {
                    return WorkerQueue.Count;
                }
            }
        }

        public SemaphoreSlimQueueWorker(IProducerConsumerCollection<T> workCollection,string name="")
        {
            Name = name;
            WorkerQueue = workCollection;
            // Starts at 0, so a Take waits until the first Add releases a count.
            WorkerSemaphore = new SemaphoreSlim(0, MaxSemaphoreCount);

        }

        /// <summary>
        /// 增加对象
        /// 参考“多线程编程(C#语言)-14 线程安全处理机制”
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual bool Add( T item)
        {
            if ( item == null)
            {
                return false;
            }

            lock (_lock)
            {
                // The lock keeps this enqueue from interleaving with the drain loop in Clear.
                if (WorkerQueue.TryAdd(item) == false)
                {
                    return false;
                }
            }
         
            //释放线程（使用semaphoreslim是线程安全的）
            try
            {
                // Released outside the lock; after Dispose this throws ObjectDisposedException,
                // and Add returns false.
                WorkerSemaphore.Release();
                return true;
            }
            catch(ObjectDisposedException)
            {
            }

            return false;

        }

        public virtual bool Take(out T item, int millisecondsTimeout = -1)
        {
            // A default CancellationToken never cancels, so only the timeout can end the wait.
            return Take(out item, new CancellationToken(), millisecondsTimeout);
        }
        /// <summary>
        /// 获取对象
        ///  //轻量级信号量（基本上是自旋锁），用于应付单线程(PS:适用于线程获取多个)
        ///  解耦，信号量范围允许在“内核锁”
        ///  信号量运行在消费者端
        /// </summary>
        /// <returns></returns>
        public virtual bool Take(out T item, CancellationToken cancellationToken, int millisecondsTimeout = -1)
        {
            try
            {
                //获得信号量锁
                if (WorkerSemaphore.Wait(millisecondsTimeout, cancellationToken))
                {
                    //防止外面出现Clear
                    lock (_lock)
                    {
                        // Clear removes items without lowering the semaphore count, so a Take that
                        // passes the wait after a Clear gets false from TryTake here.
                        return WorkerQueue.TryTake(out item);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                //外部取消等待操作时不打印出错
            }
            catch (ArgumentNullException)
            {
            }
            catch(ObjectDisposedException)
            {

            }
            // Reached on timeout, cancellation or disposal; the return value does not tell these
            // cases apart.
            item = default(T);
            return false;
        }


        /// <summary>
        /// 释放内存
        /// </summary>
        public virtual void Clear()
        {
            if (WorkerQueue == null)
            {
                return;
            }
            lock(_lock)//防止出现多线程状态切换
            {
                while (WorkerQueue.Count > 0)
                {
                    if (WorkerQueue.TryTake(out T item))
                    {
                        (item as IDisposable)?.Dispose();
                    }
                }
            }

        }

        /// <summary>
        /// 释放内存
        /// </summary>
        public virtual void Dispose()
        {
            // Items are cleared before the semaphore is disposed; afterwards Take and Add meet
            // ObjectDisposedException and return false.
            Clear();//防止出现多线程状态切换
            WorkerSemaphore?.Dispose();

        }
    }
}
