/*
 * Single shared instance that accepts captured images into an internal work queue, whose item
 * event is wired to a private handler at construction.
 */
using SysaLix.EVSCore.Camera;
using SysaLix.EVSLib.Common;

namespace SysaLix.EVSLib
{
    /// <summary>
    /// 输出调度器：将图像调度为指定组合报告的输出。
    /// </summary>
    /// <remarks>
    /// 仅有一个实例，只允许被软件内部使用.
    /// 同时该实例不允许自行销毁.
    /// </remarks>
    public class OutputDispatcher
    {
        /// <summary>
        /// The private constructor makes this the only instance, so the queue and its handler are
        /// set up exactly once when it is created.
        /// </summary>
        public static OutputDispatcher Defalut { get; } = new OutputDispatcher();

        private WorkQueue<ICapturedImage> queue4ImageResult2Dispatcher;

        private OutputDispatcher()
        {
            queue4ImageResult2Dispatcher = new WorkQueue<ICapturedImage>(false);
            queue4ImageResult2Dispatcher.UserWork += dispatchImageResult;
        }

        public void Enqueue(ICapturedImage imageResult)
        {
            queue4ImageResult2Dispatcher.EnqueueItem(imageResult);
        }



        private void dispatchImageResult(object sender, WorkQueue<ICapturedImage>.EnqueueEventArgs e)
        {
        }

        public int QueueCount
        {
            get => queue4ImageResult2Dispatcher.Count;
        }
    }
}
