/*
 * A semaphore-backed queue of captured images, plus a dictionary that groups several such queues
 * under integer keys. Add and Take forward to the base queue and log only on success. Unlike the
 * blocking collection, they log each item's own sequence and never change it. Disposing the
 * dictionary disposes every queue and then empties it.
 */
using SysaLix.EVSLib.ConcurrentCollection;
using SysaLix.EVSCore.Camera;
using System;
using System.Collections.Generic;
using System.Threading;
using SysaLix.Log;

namespace SysaLix.EVSLib.Cameras
{
    /// <summary>
    /// 捕获图像队列集合
    /// </summary>
    public class CapturedImageQueueCollection : Dictionary<int, CapturedImageQueue>, IDisposable
    {
        public long Sequence;

        public CapturedImageQueueCollection(long sequence)
        {
            Sequence = sequence;
        }

        public void Dispose()
        {
            // Null entries are skipped. Clearing the dictionary afterwards keeps the disposed
            // queues from being reached through it.
            foreach (var item in Values)
            {
                item?.Dispose();
            }
            Clear();
        }
    }

    public class CapturedImageQueue : SemaphoreSlimQueueWorker<ICapturedImage>
    {
        public int CcdIndex;
        public long Sequence;

        /// <summary>
        /// Starts the stored sequence at 0.
        /// </summary>
        public CapturedImageQueue(int ccdIndex) :
            this(0, ccdIndex)
        { }

        public CapturedImageQueue(long sequence, int ccdIndex)
        {
            Sequence = sequence;
            CcdIndex = ccdIndex;
        }

        public override bool Add(ICapturedImage item)
        {
            bool result = base.Add(item);

            if (result)
            {
                LoggerHelper.Debug(string.Format("{0} CCD{1}-{2} 相机取图Add成功，信号量增加", item?.Sequence, item?.CCDIndex, item?.CameraConfigIndex));
            }

            return result;
        }

        /// <summary>
        /// 阻塞直到有返回
        /// </summary>
        public override bool Take(out ICapturedImage item, CancellationToken cancellationToken, int millisecondsTimeout = -1)
        {
            // Blocks until an image is available, the token is cancelled or the timeout expires. A
            // timeout of -1 waits with no limit.
            bool result = base.Take(out item, cancellationToken, millisecondsTimeout);

            if (result)
            {
                LoggerHelper.Debug(string.Format("{0} CCD{1}-{2} 获取图像Take成功", item?.Sequence, item?.CCDIndex, item?.CameraConfigIndex));
            }

            return result;
        }
    }
}
