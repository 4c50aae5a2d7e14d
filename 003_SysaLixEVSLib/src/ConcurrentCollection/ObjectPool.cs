/*
 * Keeps a pool of reusable objects in a BlockingCollection: Get takes a pooled object or builds
 * one with the generator, and Return puts one back. With a bounded capacity and isEnablePoolTask
 * set, a long-running task calls the generator until the pool is full. It pauses while Clear
 * drains the pool and stops when Dispose cancels the token. Return additions and Get removals
 * raise CollectionChanged, posted asynchronously to the SynchronizationContext captured at
 * construction. Clear and Dispose dispose drained items, while ToArrayAndClear hands them to the
 * caller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using SysaLix.Log;

namespace SysaLix.EVSLib.ConcurrentCollection
{
    /// <summary>
    /// 对象池
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObjectPool<T>:INotifyCollectionChanged, IDisposable
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Taken from AsyncOperationManager on the constructing thread; if that thread has no
        /// context, a default one is created that posts to the thread pool.
        /// </summary>
        private readonly SynchronizationContext _context;

        private readonly Func<T> _generator;

        /// <summary>
        /// Cancelled only by Dispose; the refill loop checks it on every pass and passes it to
        /// TryAdd.
        /// </summary>
        private CancellationTokenSource _monitorTokenSource;

        /// <summary>
        /// 数据占存Queue容器
        /// </summary>
        private BlockingCollection<T> _objectCollection;

        /// <summary>
        /// 自动创建 数据的开关
        /// </summary>
        private bool _isEnablePoolTask;

        /// <summary>
        /// 任务状态开关
        /// </summary>
        private bool _isPausedPoolTask;

        /// <summary>
        /// 对象池
        /// </summary>
        /// <param name="generator">默认线程安全队列</param>
        public ObjectPool(Func<T> generator) : this(generator, new ConcurrentQueue<T>(), -1, false)
        {
        }

        /// <summary>
        /// 对象池
        /// </summary>
        /// <param name="generator"></param>
        /// <param name="boundedCapacity">默认为输出为nInflinte</param>
        /// <param name="isEnablePoolTask">默认关闭线程池持续创建</param>
        public ObjectPool(Func<T> generator,int boundedCapacity,bool isEnablePoolTask) : this(generator, new ConcurrentQueue<T>(), boundedCapacity, isEnablePoolTask)
        {
        }

        /// <summary>
        /// 对象池
        /// </summary>
        /// <param name="generator"></param>
        /// <param name="collection"></param>
        /// <param name="boundedCapacity">默认为输出为nInflinte</param>
        /// <param name="isEnablePoolTask">默认关闭线程池持续创建</param>
        public ObjectPool(Func<T> generator, IProducerConsumerCollection<T> collection, int boundedCapacity = -1, bool isEnablePoolTask = false)
        {
            // A null generator throws here, because Get and the refill loop call it without
            // checking.
            _generator = generator ?? throw new ArgumentNullException(nameof(generator));
            _context = AsyncOperationManager.SynchronizationContext;
            // -1 makes the collection unbounded, so no refill loop runs; other values below 1
            // make BlockingCollection throw ArgumentOutOfRangeException.
            _objectCollection = boundedCapacity == -1 ? new BlockingCollection<T>(collection) : new BlockingCollection<T>(collection, boundedCapacity);//Bounded,Limit,Capacity
            _monitorTokenSource = new CancellationTokenSource();
            // StartTask also checks this flag, so a pool built without it never starts the refill
            // loop, even if StartTask is called later.
            _isEnablePoolTask = isEnablePoolTask;

            if (isEnablePoolTask)
            {
                StartTask();
            }
           
        }

        /// <summary>
        /// 返回对象
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Return(T item, int millisecondsTimeout = 0)
        {
            // With the default timeout of 0, a full bounded pool refuses the item at once; the
            // item is not disposed and stays with the caller.
            var addValue = _objectCollection.TryAdd(item, millisecondsTimeout);

            if (addValue)
                NotifyObserversOfChange(NotifyCollectionChangedAction.Add, item);
            return addValue;
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Get(out T item, int millisecondsTimeout = 0)
        {
            // Only items taken from the pool raise a Remove notification; an item built by the
            // generator below raises none.
            if (_objectCollection.TryTake(out item, millisecondsTimeout))
            {
                NotifyObserversOfChange(NotifyCollectionChangedAction.Remove, item);
                return true;
            }

            // Get waits up to millisecondsTimeout for a pooled item and then falls back to the
            // generator, so it returns false only when the generator yields null.
            item = _generator.Invoke();
            LoggerHelper.Debug($"获取对象池对象时为空，自动创建{item?.ToString()},OK：{item != null}");
            if (item == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 返回数组
        /// </summary>
        /// <returns></returns>
        public T[] ToArrayAndClear()
        {
            var tempList = new List<T>();
            // Removes items without disposing them and without notifications, so the caller
            // becomes responsible for the returned items.
            while (_objectCollection.TryTake(out var item))
            {
                tempList.Add(item);
            }

            return tempList.ToArray();
        }

        /// <summary>
        /// 计数
        /// </summary>
        public int Count => _objectCollection.Count;

        /// <summary>
        /// 返回数组
        /// </summary>
        /// <returns></returns>
        public T[] ToArray()
        {
            return _objectCollection.ToArray();
        }

        /// <summary>
        /// 返回数组
        /// </summary>
        /// <returns></returns>
        public void CopyTo(T[] array, int index)
        {
            _objectCollection.CopyTo(array, index);
        }

        /// <summary>
        /// 获取枚举器
        /// </summary>
        /// <returns></returns>
        public IEnumerable<T> GetEnumerable()
        {
            // Enumerating removes items and raises no Remove notifications. Nothing here calls
            // CompleteAdding, so the enumeration waits for new items while the pool is empty.
            return _objectCollection.GetConsumingEnumerable();
        }

        /// <summary>
        /// 释放内存
        /// </summary>
        public void Dispose()
        {
            // Cancelling first stops the refill loop, so the ReStartTask inside Clear does not
            // bring it back.
            _monitorTokenSource?.Cancel();
            Clear();
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            if (_objectCollection == null)
            {
                return;
            }
            
            // The pause flag stops the refill loop from adding items while the pool drains; each
            // removed item is disposed if it implements IDisposable.
            PauseTask();
            while (_objectCollection.TryTake(out var item))
            {
                (item as IDisposable)?.Dispose();
            }

            ReStartTask();
        }

        /// <summary>
        /// 异步通知UI变化
        /// </summary>
        /// <param name="action"></param>
        /// <param name="item"></param>
        private void NotifyObserversOfChange(NotifyCollectionChangedAction action, T item)
        {
            // Copies the delegate so that a handler removed on another thread between the check
            // and the call cannot leave a null.
            var collectionHandler = CollectionChanged;
            if (collectionHandler != null)
                //异步（同步SynchronizationContext.Send(Notify,new NotifyCollectionChangedEventArgs (action,item))）
                //发送消息到UI界面
                _context?.Post(_ => { collectionHandler(this, new NotifyCollectionChangedEventArgs(action, item)); }, null);
        }

        /// <summary>
        /// 暂停后台任务
        /// </summary>
        public void PauseTask()
        {
            _isPausedPoolTask = true;
        }

        /// <summary>
        /// 重启后台任务
        /// </summary>
        public void ReStartTask()
        {
            _isPausedPoolTask = false;
        }

        /// <summary>
        /// 启用线程池
        /// </summary>
        public void StartTask()
        {
            //无界队列直接退出
            if (_objectCollection.BoundedCapacity <= 0 || !_isEnablePoolTask)
            {
                return;
            }

            // Every call that gets past the check starts another loop; setting the flag here
            // clears any pause left by PauseTask.
            _isPausedPoolTask = false;

            Task.Factory.StartNew(() =>
            {
                //赋值以防止多线程出现异常
                var cacheBoundedCapacity = _objectCollection.BoundedCapacity;
                while (!_monitorTokenSource.IsCancellationRequested)
                {
                    // When paused or full, the loop only polls every 200 ms. Example: with
                    // capacity 10 and 7 items pooled, three generator calls fill the pool, then
                    // the loop polls until Get lowers the count.
                    if (_isPausedPoolTask || _objectCollection.Count >= cacheBoundedCapacity)
                    {
                        Thread.Sleep(200);
                        continue;
                    }

                    // stime and type are used only in the debug log line below.
                    var stime = Environment.TickCount;
                    var type = 0;
                    var item = _generator.Invoke();
                    if (item != null)
                    {
                        //支持工作完成后该接口创建的数据退出
                        if (_monitorTokenSource.Token.IsCancellationRequested)
                        {
                            continue;
                        }

                        // Waits at most 20 ms for room, and the token ends the wait early once
                        // Dispose cancels.
                        _objectCollection.TryAdd(item, 20, _monitorTokenSource.Token);
                        LoggerHelper.Debug(
                            $"☆☆☆对象池自动创建对象 {item.ToString()},模式:{type},耗时:{Environment.TickCount - stime}ms");
                    }
                }
            }, _monitorTokenSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
    }
}
