/*
 * Blocking collection of fetch results for a single camera. It stamps each added item with the
 * next sequence number and logs every successful add and take. It is marked obsolete with the
 * error flag set, so any code that references it fails to compile.
 */
using SysaLix.EVSLib.ConcurrentCollection;
using SysaLix.EVSCore.Camera;
using System;
#pragma warning disable CS0618 // 类型或成员已过时
using System.Threading;
using SysaLix.Log;

namespace SysaLix.EVSLib.Cameras
{
    [Obsolete("弃用", true)]
    public class CapturedImageBlockingCollection : BlockingCollectionWorker<FetchImageResult>
    {
        public int CcdIndex;
        public long Sequence;
        public CapturedImageBlockingCollection(long sequence, int ccdIndex)
        {
            Sequence = sequence;
            CcdIndex = ccdIndex;
        }

        public override bool Add(FetchImageResult item, int millisecondsTimeout = 0)
        {
            // The counter is increased before the add and whether or not the add succeeds. With a
            // starting Sequence of 10, the first item gets 11.
            Interlocked.Increment(ref Sequence);
            item.Sequence = Sequence;

            bool isAdd = base.Add(item, millisecondsTimeout);

            if (isAdd)
            {
                LoggerHelper.Debug(string.Format("{0} CCD{1} 相机取图Add成功!", item?.Sequence, CcdIndex));
            }

            return isAdd;
        }

        /// <summary>
        /// 阻塞直到有返回
        /// </summary>
        public override bool Take(out FetchImageResult item, CancellationToken cancellationToken, int millisecondsTimeout = -1)
        {
            // Blocks until an item arrives, the token is cancelled or the timeout passes. A
            // timeout of -1 waits indefinitely.
            bool isTake = base.Take(out item, cancellationToken, millisecondsTimeout);

            if (isTake)
            {
                LoggerHelper.Debug(string.Format("{0} CCD{1} 获取图像Take成功", item?.Sequence, CcdIndex));
            }

            return isTake;
        }
    }
}
