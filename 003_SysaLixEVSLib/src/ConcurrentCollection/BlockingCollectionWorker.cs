/*
 * Wraps a BlockingCollection so producers call Add and consumers call Take from any thread, with
 * failures logged through LoggerHelper instead of thrown. Once an item is added, the queue owns
 * it. An item refused on timeout is disposed if it implements IDisposable, and so is every item
 * still queued at Dispose. Dispose completes adding first, so a later Add throws inside TryAdd and
 * returns false.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using SysaLix.Log;

namespace SysaLix.EVSLib.ConcurrentCollection
{
    public class BlockingCollectionWorker<T>:IDisposable
    {
        /// <summary>
        /// 无界队列,队列容量
        /// </summary>
        public const int BoundedCapacity = -1;

        protected BlockingCollection<T> WorkerQueue;

        public BlockingCollectionWorker() : this(new ConcurrentQueue<T>(), BoundedCapacity)
        {
        }


        /// <summary>
        /// 构造工序
        /// </summary>
        /// <param name="workCollection"></param>
        /// <param name="boundedCapacity"></param>
        public BlockingCollectionWorker(IProducerConsumerCollection<T> workCollection,int boundedCapacity = BoundedCapacity)
        {
            // A capacity of 0 or below, including the default -1, gives an unbounded queue that
            // never refuses an Add for being full.
            WorkerQueue = boundedCapacity > 0 ? new BlockingCollection<T>(workCollection, boundedCapacity) : new BlockingCollection<T>(workCollection);
        }

        /// <summary>
        /// 增加对象
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public virtual bool Add(T item, int millisecondsTimeout=0)
        {
            // With the default timeout of 0, TryAdd returns at once, so on a full bounded queue
            // Add fails immediately instead of waiting.
            try
            {
                // For value types this comparison is always false, so only null references are
                // rejected.
                if (item == null)
                {
                    return false;
                }
                //阻塞等待直到向集合中添加了项或取消请求(注意占用线程资源)
                if (WorkerQueue.TryAdd(item, millisecondsTimeout))
                {
                    return true;
                }
                // The item is disposed after this log, so a caller must not use it once Add has
                // returned false on this path.
                LoggerHelper.Error(
                    $"生产/消费队列(添加对象 {typeof(T)})失败或超时",null);
                //清空数据
                (item as IDisposable)?.Dispose();
                return false;
            }
            catch (Exception e)
            {
                // Reached after Dispose, for example, when TryAdd throws because adding was
                // completed; the item is not disposed on this path.
                LoggerHelper.Error(
                    $"生产/消费队列(添加对象 {typeof(T)})出错",e);
                return false;
            }
         
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <returns></returns>
        public virtual bool Take(out T item, int millisecondsTimeout = Timeout.Infinite)
        {
            // Timeout.Infinite (-1) blocks until an item arrives.
            return Take(out item, CancellationToken.None, millisecondsTimeout);
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <param name="item"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="millisecondsTimeout"></param>
        /// <returns></returns>
        public virtual bool Take(out T item,CancellationToken cancellationToken, int millisecondsTimeout = Timeout.Infinite)
        {
            try
            {
                // Returns false on timeout. A cancelled token throws OperationCanceledException,
                // which is caught below, logged, and leaves item as default.
                return WorkerQueue.TryTake(out item, millisecondsTimeout, cancellationToken);
            }
            catch (Exception e)
            {
                LoggerHelper.Error($"生产/消费队列(获取对象 {typeof(T)})出错", e);
                item = default(T);
                return false;
            }
            
        }

        /// <summary>
        /// 释放内存
        /// </summary>
        public virtual void Dispose()
        {
            try
            {
                if (WorkerQueue == null)
                {
                    return;
                }
                //防止添加任务
                WorkerQueue.CompleteAdding();
                //消耗完任务
                while (!WorkerQueue.IsCompleted)
                {
                    // IsCompleted becomes true only when adding is complete and the queue is
                    // empty, so this loop ends once every queued item has been taken.
                    if (WorkerQueue.TryTake(out T item))
                    {
                        (item as IDisposable)?.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                LoggerHelper.Error($"生产/消费队列释放时出错", e);
            }
        
        
        }
    }
}
