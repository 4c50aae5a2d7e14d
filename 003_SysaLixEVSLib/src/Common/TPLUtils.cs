/*
 * Static threading helpers: reading the calling thread's synchronization context, turning it into
 * a task scheduler, and raising the thread pool minimum while logging settings before and after.
 */
using SysaLix.Log;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SysaLix.EVSLib.Common
{
  public class TPLUtils
  {
    /// <summary>
    /// 获取创建线程的同步上下文
    /// </summary>
    /// <returns></returns>
    public static SynchronizationContext GetThreadSynchronizationContext()
    {
      return SynchronizationContext.Current;
    }

    /// <summary>
    /// 获取当前同步上下文的任务调度器，无同步上下文时返回null
    /// </summary>
    /// <returns></returns>
    public static TaskScheduler GetThreadSynchronizationContextScheduler()
    {
      // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException when no
      // context is current, such as on thread-pool threads, so this returns null first.
      if (SynchronizationContext.Current == null)
        return null;

      return TaskScheduler.FromCurrentSynchronizationContext();
    }

    public static void SetWorkerThreadCount(int minWorkerThreadCount = 0)
    {
      // Values of 0 or 1, including the default, become the processor count; on an 8-core machine
      // SetWorkerThreadCount() sets the minimum to 8.
      minWorkerThreadCount = minWorkerThreadCount <= 1 ? Environment.ProcessorCount : minWorkerThreadCount;
      // GetMinThreads and GetMaxThreads output worker threads first, then I/O completion threads.
      ThreadPool.GetMinThreads(out var defaultMinIOThreadCount, out var defaultMinWorkThreadCount);
      ThreadPool.GetMaxThreads(out var defaultMaxIOThreadCount, out var defaultMaxWorkThreadCount);
      LoggerHelper.Info("Default thread pool settings min/max:");
      LoggerHelper.Info("Worker thread: " + defaultMinIOThreadCount + " / " + defaultMaxIOThreadCount);
      LoggerHelper.Info("IO thread    : " + defaultMinWorkThreadCount + " / " + defaultMaxWorkThreadCount);
      LoggerHelper.Info("Set minimum default worker thread count to " + minWorkerThreadCount);
      // The same value is used for both minimums; SetMinThreads returns false, changing nothing,
      // when it exceeds the maximums.
      if (!ThreadPool.SetMinThreads(minWorkerThreadCount, minWorkerThreadCount))
        LoggerHelper.Warn("Unable to modify the minimum number of worker threads");

      // Reads the settings back so the log shows what actually took effect.
      ThreadPool.GetMinThreads(out defaultMinIOThreadCount, out defaultMinWorkThreadCount);
      ThreadPool.GetMaxThreads(out defaultMaxIOThreadCount, out defaultMaxWorkThreadCount);
      LoggerHelper.Info("Worker thread: " + defaultMinIOThreadCount + " / " + defaultMaxIOThreadCount);
    }
  }
}
