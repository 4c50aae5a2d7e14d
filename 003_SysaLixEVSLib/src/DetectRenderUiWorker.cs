/*
 * Carries UI refresh work from the detection pipeline and from camera callbacks to the
 * notification publishers, either at once or through per-CCD queues that background threads drain.
 * Start must run first. It reads the refresh mode, the intervals and the camera refresh switch
 * from the current project settings. It then builds one result queue and one image queue per
 * image-process-flow key, plus a result-only statistics queue, and in mode 1 it starts the
 * consumer threads. Producers call the Enqueue methods: in mode 0 these publish or process on the
 * caller's thread, otherwise they queue the command. Each consumer pass takes at most one command
 * per queue, publishes it, then sleeps out the rest of its interval, and Stop cancels the loops
 * and empties and removes every queue.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib.Notification;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SysaLix.EVSLib
{
    /// <summary>
    /// 主流程检测完成之后，通知界面刷新的工作类。界面可以选择立即刷新、启动统一刷新任务批量刷新
    /// </summary>
    public class DetectRenderUiWorker : IDisposable
    {
        #region Sigleton

        /// <summary>
        /// Lazy creation builds one shared instance on the first access to Instance, and the
        /// private constructor prevents any other instance.
        /// </summary>
        private static readonly Lazy<DetectRenderUiWorker> _lazyInstance = new Lazy<DetectRenderUiWorker>(() => new DetectRenderUiWorker());

        public static DetectRenderUiWorker Instance
        {
            get
            {
                return _lazyInstance.Value;
            }
        }

        private DetectRenderUiWorker() { }

        #endregion

        /// <summary>
        /// Static, so this UI context set through SetUiThreadSynchronizationContext is shared by
        /// every use of the class rather than held per instance.
        /// </summary>
        private static SynchronizationContext _uiSynchronizationContext;

        /// <summary>
        /// Starts as TaskScheduler.Default and is replaced only when
        /// SetUiThreadSynchronizationContext receives a non-null scheduler.
        /// </summary>
        private static TaskScheduler _uiSynchronizationContextTaskScheduler = TaskScheduler.Default;

        private static TaskFactory _uiSynchronizationContextTaskFactory;

        // 当执行每个ccd索引下面的流程算法全部完成之后，会向该字段中添加刷新命令
        private SortedDictionary<int, ConcurrentQueue<DetectRenderUiCommandParam>> _detectRenderUiCommands;

        /// <summary>
        /// Camera images waiting to be published, one queue per flow key. Unlike the result
        /// dictionary it has no statistics queue, so image commands for key 999 are dropped.
        /// </summary>
        private SortedDictionary<int, ConcurrentQueue<CameraRefreshNotificationData>> _ccdRenderImageCommands;

        /// <summary>
        /// Start creates a new one each time. Each consumer thread copies its token once when it
        /// begins, and Stop cancels it.
        /// </summary>
        private CancellationTokenSource _cancellationToken;

        /// <summary>
        /// 0 means publish or process immediately on the calling thread, and 1 means queue the
        /// command and let the consumer threads drain the queues.
        /// </summary>
        private int _uiRefreshMode;

        /// <summary>
        /// Milliseconds per pass of the result consumer; zero or a negative value falls back to
        /// 100.
        /// </summary>
        private int _uiRefreshInterval;

        private bool _isOnlyRenderNgRoi;

        /// <summary>
        /// Milliseconds per pass of the camera image consumer; zero or a negative value falls back
        /// to 100.
        /// </summary>
        private int _cameraRefreshInterval;

        /// <summary>
        /// Upper bound that DecreaseCommands keeps in each camera image queue; the result queues
        /// use their own literal limit of 2.
        /// </summary>
        public const int MaxRenderQueueCount = 2;

        /// <summary>
        /// Key of the statistics queue. It sorts after any CCD index below 999, so each pass
        /// handles statistics after that pass's CCD results.
        /// </summary>
        public const int GlobalStatictsRenderUiFlag = 999;

        /// <summary>
        /// Set by Start from project settings; the camera image consumer thread is started only
        /// when this is true.
        /// </summary>
        public bool EnableRefreshCameraImage { get; private set; }

        /// <summary>
        /// 主流程管理工作类，必须要启动该工作类
        /// </summary>
        public void Start()
        {
            // A new token lets a Start that follows Stop run new consumer threads, while threads
            // from before still hold the cancelled token and end.
            _cancellationToken = new CancellationTokenSource();
            _detectRenderUiCommands = new SortedDictionary<int, ConcurrentQueue<DetectRenderUiCommandParam>>();
            _ccdRenderImageCommands = new SortedDictionary<int, ConcurrentQueue<CameraRefreshNotificationData>>();

            // Requires a loaded current project. These values are read once per Start, so later
            // setting changes take effect only on the next Start.
            var projectSetting = ProjectManager.CurrentProject.LoadSetting<ProjectSetting>(ProjectSettingType.Default);
            _uiRefreshMode = projectSetting.DetectRefreshMode;
            _uiRefreshInterval = projectSetting.DetectRefreshInterval;
            _isOnlyRenderNgRoi = projectSetting.IsOnlyRenderNgRoi;
            _cameraRefreshInterval = projectSetting.CameraRefreshInterval;
            EnableRefreshCameraImage = projectSetting.IsEnableCameraRefresh;

            // The result and image queues are created with the same keys, so a CCD index that is
            // valid for one is valid for the other.
            foreach (var key in ProjectManager.CurrentProject.ImageProcessFlowMap.Keys)
            {
                _detectRenderUiCommands.Add(key, new ConcurrentQueue<DetectRenderUiCommandParam>());
                _ccdRenderImageCommands.Add(key, new ConcurrentQueue<CameraRefreshNotificationData>());
            }
            _detectRenderUiCommands.Add(GlobalStatictsRenderUiFlag, new ConcurrentQueue<DetectRenderUiCommandParam>());
            StartRaiseRenderUiEventsTask();
        }

        public void Stop()
        {
            // Cancelling first makes the consumer loops exit after their current pass, and Clear
            // then empties and removes the queues.
            _cancellationToken?.Cancel();
            Clear();
        }

        /// <summary>
        /// 批量刷新UI的时候，需要调用该方法设置UI线程管理器
        /// </summary>
        /// <param name="context"></param>
        /// <param name="taskScheduler">调度器</param>
        public static void SetUiThreadSynchronizationContext(SynchronizationContext context, TaskScheduler taskScheduler = null)
        {
            // Static, so one call sets the UI context for the singleton and for any later Start.
            _uiSynchronizationContext = context;
            if (taskScheduler != null)
                _uiSynchronizationContextTaskScheduler = taskScheduler;

            // The factory is rebuilt on every call from whichever scheduler is stored at that
            // moment.
            _uiSynchronizationContextTaskFactory = new TaskFactory(_uiSynchronizationContextTaskScheduler);
        }

        /// <summary>
        /// 开启统一UI刷新任务
        /// </summary>
        private void StartRaiseRenderUiEventsTask()
        {
            // Mode 0 handles commands on the producer's thread, so no consumer thread is needed.
            if (_uiRefreshMode != 1)
                return;

            if(EnableRefreshCameraImage)
                new Thread(RenderImageConsumer) { IsBackground = true, Priority = ThreadPriority.AboveNormal }.Start();

            // A background thread does not keep the process alive at exit; each thread loops until
            // the token it read at startup is cancelled.
            new Thread(RenderUiEventsConsumer) { IsBackground = true, Priority = ThreadPriority.AboveNormal }.Start();
        }

        private void RenderUiEventsConsumer()
        {
            // Example: an interval of 0 or -5 becomes 100 ms.
            var interval = _uiRefreshInterval <= 0 ? 100 : _uiRefreshInterval;
            Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
            LoggerHelper.Info($"UI刷新命令消耗任务 开启,ThreadPriority:{Thread.CurrentThread.Priority}");
            var cancellationToken = _cancellationToken.Token;
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    var start = Environment.TickCount;
                    var commands = DequeueRenderUiCommand();
                    foreach (var command in commands)
                    {
                        ProcessRenderUiCommand(command);
                    }
                    var take = Environment.TickCount - start;
                    // Pacing example: with an interval of 100 and a pass that takes 30 ms, the
                    // thread sleeps 70 ms. A pass of 120 ms gives -20, so there is no sleep and
                    // the next pass starts at once.
                    var sleepTime = interval - take;
                    var start2 = Environment.TickCount;
                    if (sleepTime > 0)
                    {
                        Thread.Sleep(sleepTime);
                    }

                    // Passes with no commands are not logged, so idle polling stays out of the
                    // debug log.
                    if (commands.Count > 0)
                    {
                        LoggerHelper.Debug($"UI刷新命令消耗任务({commands.Count}) 执行一次耗时:{take}ms,Sleep {sleepTime}ms take {Environment.TickCount - start2}ms");
                    }
                }
                catch (Exception ex)
                {
                    //避免任务突然挂掉
                    LoggerHelper.Error($"UI刷新命令消耗任务 执行出错:{ex}");
                }
            }

            LoggerHelper.Info($"UI刷新命令消耗任务 停止");
        }

        private void ProcessRenderUiCommand(DetectRenderUiCommandParam command)
        {
            int start = Environment.TickCount;
            // Modes other than RefreshResult and RefreshStatistics fall through without any
            // action.
            switch (command.Mode)
            {
                // 刷新CCD检测结果
                case DetectRenderUiCommand.RefreshResult:
                    RenderUiForCcdDetectResult(command);
                    LoggerHelper.Debug($"UI刷新命令，刷新CCD检测结果，{command.ToString()},耗时:{Environment.TickCount - start}");
                    break;

                // 刷新统计结果
                case DetectRenderUiCommand.RefreshStatistics:
                    // Statistics are built from the command's totals, and the published data also
                    // carries the sequence, the NG flag and MaxImages2Detect.
                    Statistics statistics = new Statistics() { Total = command.Total, NgCount = command.NgCount };
                    EventNotificationCenter.Publish(new DetectRenderStatisticsNotificationData()
                    {
                        Sequence = command.Sequence,
                        IsNG = command.IsNG,
                        StatisticsInfo = statistics,
                        Images2Detect = command.MaxImages2Detect
                    });
                    LoggerHelper.Debug($"UI刷新命令，刷新统计分析结果，{command.ToString()},耗时:{Environment.TickCount - start}");
                    break;
            };
        }

        private void RenderImageConsumer()
        {
            var interval = _cameraRefreshInterval <= 0 ? 100 : _cameraRefreshInterval;
            Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
            LoggerHelper.Debug($"相机源图UI刷新命令消耗任务 开启,ThreadPriority:{Thread.CurrentThread.Priority}");
            var cancellationToken = _cancellationToken.Token;
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Takes at most one image per CCD queue. With two CCDs holding 2 and 1 images,
                    // this pass publishes two and the remaining image waits for the next pass.
                    var count = DequeueRenderImageCommand();
                    var start = Environment.TickCount;

                    foreach (var command in count)
                    {
                        int start1 = Environment.TickCount;
                        // Publishes the queued notification object itself, the same object that
                        // mode 0 publishes directly from EnqueueRenderImageCommand.
                        EventNotificationCenter.Publish(command);
                        LoggerHelper.Debug($"相机源图UI刷新命令执行：{command.CcdIndex.ToString()},耗时:{Environment.TickCount - start1}");
                    }

                    var take = Environment.TickCount - start;
                    var sleepTime = interval - take;
                    int start2 = Environment.TickCount;
                    if (sleepTime > 0)
                    {
                        Thread.Sleep(sleepTime);
                    }

                    if(count.Count > 0)
                        LoggerHelper.Debug($"相机源图UI刷新命令消耗任务({count.Count}) 执行一次耗时:{take}ms,Sleep {sleepTime}ms take {Environment.TickCount - start2}ms");
                }
                catch (Exception ex)
                {
                    //避免任务突然挂掉
                    LoggerHelper.Error($"相机源图UI刷新命令消耗任务 执行出错:{ex}");
                }
            }
            LoggerHelper.Debug($"相机源图UI刷新命令消耗任务 停止");
        }

        private void RenderUiForCcdDetectResult(DetectRenderUiCommandParam command)
        {
            // Looks up the stored detection by sequence and CCD index. Null means that result is
            // no longer held, so the refresh is skipped with a warning.
            var detectInfo = MainDetectMgr.GetImageProcessFlowDetection(command.Sequence, command.CcdIndex);

            if (detectInfo == null)
            {
                LoggerHelper.Warn($"{command.Sequence} CCD{command.CcdIndex}-{command.CcdConfigIndex} 刷新UI命令执行出错,检测结果已经释放");
                return;
            }

            // The published notifications take the CCD index and the sequence from the stored
            // detection, not from the command.
            var ccdIndex = detectInfo.CCDIndex;
            var sequence = detectInfo.Sequence;
            try
            {
                // One array of the tools for this station index is shared by all four
                // notifications, which are published in order: ROI, result, appearance, then flow
                // finished.
                var algorithmTools = detectInfo.GetAlgorithmTools(command.CcdConfigIndex).ToArray();

                //触发显示算法结果
                EventNotificationCenter.Publish(new AlgorithmToolDetectRoiNotificationData()
                {
                    AlgorithmTools = algorithmTools,
                    CcdIndex = ccdIndex,
                    Sequence = sequence,
                    IsNg = command.IsNG
                });

                //触发显示算法检测结果
                EventNotificationCenter.Publish(new AlgorithmToolResultRefreshNotificationData()
                {
                    AlgorithmTools = algorithmTools,
                    CcdIndex = ccdIndex,
                    Sequence = sequence,
                    IsNg = command.IsNG
                });

                //触发显示外观检测结果
                EventNotificationCenter.Publish(new AlgorithmToolAppearanceRefreshNotificationData()
                {
                    AlgorithmTools = algorithmTools,
                    CcdIndex = ccdIndex,
                    Sequence = sequence,
                    IsNg = command.IsNG
                });

                //触发显示流程检测完成
                EventNotificationCenter.Publish(new ImageProcessFlowResultRefreshNotificationData()
                {
                    AlgorithmTools = algorithmTools,
                    CcdIndex = ccdIndex,
                    Sequence = sequence,
                    IsNg = command.IsNG
                });
            }
            catch (Exception ex)
            {
                // A failure in any publish skips the remaining notifications for this command but
                // does not stop the consumer loop.
                LoggerHelper.Error($"{sequence} CCD{ccdIndex}-{command.CcdConfigIndex} 执行检测完成后刷新UI事件执行出错:{ex}");
            }
        }

        /// <summary>
        /// 从每个队列中获取一个相机源图刷新命令
        /// </summary>
        /// <returns></returns>
        private List<CameraRefreshNotificationData> DequeueRenderImageCommand(int commandCount = 0)
        {
            var commands = new List<CameraRefreshNotificationData>();
            try
            {
                // The dictionary is null before the first Start, and an empty list is returned in
                // that case.
                if (_ccdRenderImageCommands == null)
                    return commands;

                // Walks the queues in ascending CCD index and gives each camera at most one image
                // per pass, so one busy camera does not hold back the others.
                foreach (var queue in _ccdRenderImageCommands.Values)
                {
                    if (!queue.IsEmpty)
                    {
                        // TryDequeue can still fail if DecreaseCommands emptied the queue after
                        // the IsEmpty check; that queue is then simply skipped for this pass.
                        if (queue.TryDequeue(out var command))
                        {
                            if (command != null)
                                commands.Add(command);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"获取刷新相机源图命令 出错:{ex}");
            }

            return commands;
        }

        /// <summary>
        /// 刷新命令队列中保留的命令数量
        /// </summary>
        /// <param name="renderImageCommands">命令队列</param>
        private void DecreaseCommands<T>(ConcurrentQueue<T> renderImageCommands)
        {
            if (renderImageCommands == null || renderImageCommands.IsEmpty)
                return;

            // The count is read once. Example: with 3 queued images the oldest one is removed and
            // disposed, leaving the newest 2.
            var count = renderImageCommands.Count;
            // 保留最新的2个相机刷新命令，避免相机命令堆积过快
            while (count > MaxRenderQueueCount)
            {
                // A failed TryDequeue means another thread already emptied the queue, so the loop
                // stops.
                if (renderImageCommands.TryDequeue(out var command))
                {
                    // Dropped commands that implement IDisposable are disposed here, since they
                    // leave the queue without being published.
                    if (command is IDisposable dispose)
                        dispose?.Dispose();
                    --count;
                }
                else
                    break;
            }
        }

        /// <summary>
        /// 入队一个相机额刷新命令，进入任务队列等待统一处理
        /// 或者立即刷新图像，通知CCD窗口刷新图像到UI
        /// 由相机回调函数调用
        /// </summary>
        /// <param name="ccdIndex">ccd索引</param>
        public void EnqueueRenderImageCommand(int ccdIndex, CameraRefreshNotificationData args)
        {
            // Null args or a null image list are ignored in every mode.
            if (args?.Images == null)
                return;

            if (_uiRefreshMode == 0)
            {
                EventNotificationCenter.Publish(args);
                return;
            }

            // A CCD index without a queue is dropped silently, and after Clear every index is.
            if (!_ccdRenderImageCommands.TryGetValue(ccdIndex, out var renderImageCommands))
                return;

            // Enqueuing before trimming means the new image is always kept and the oldest images
            // are removed first.
            renderImageCommands.Enqueue(args);
            DecreaseCommands(renderImageCommands);
        }

        /// <summary>
        /// 从每个队列中获取一个UI刷新命令
        /// </summary>
        /// <returns></returns>
        private List<DetectRenderUiCommandParam> DequeueRenderUiCommand(int commandCount = 0)
        {
            var commands = new List<DetectRenderUiCommandParam>();
            try
            {
                if (_detectRenderUiCommands == null)
                    return commands;

                // Ascending key order handles the CCD results before the statistics queue keyed
                // 999, taking at most one command per queue per pass.
                foreach (var queue in _detectRenderUiCommands.Values)
                {
                    if (!queue.IsEmpty)
                    {
                        if (queue.TryDequeue(out var command))
                            commands.Add(command);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"获取刷新Ui命令出错:{ex}");
            }

            return commands;
        }

        /// <summary>
        /// 入队一个刷新UI命令，进入任务队列等待统一处理
        /// 或者立即刷新UI
        /// </summary>
        /// <param name="commandFlag">命令队列标识，ccd索引或统计标识</param>
        /// <param name="commandParam">刷新命令参数</param>
        public void EnqueueRenderUiCommand(int commandFlag, DetectRenderUiCommandParam commandParam)
        {
            // In mode 0 the command runs synchronously on the caller's thread, so the caller waits
            // for every notification it triggers.
            if (_uiRefreshMode == 0)
            {
                ProcessRenderUiCommand(commandParam);
                return;
            }

            // An unknown flag drops the command, and after Clear every flag does.
            if (!_detectRenderUiCommands.TryGetValue(commandFlag, out var commands))
                return;
            // 队列中已有2个刷新命令时丢弃新命令，避免命令堆积过快
            if (commands.Count >= 2)
                return;
            // Unlike image commands, a full result queue keeps its two oldest commands and rejects
            // the new one.
            commands.Enqueue(commandParam);
        }

        /// <summary>
        /// Routes the command to the statistics queue keyed 999.
        /// </summary>
        public void EqueneRenderStatictsUiCommand(DetectRenderUiCommandParam commandParam)
        {
            EnqueueRenderUiCommand(GlobalStatictsRenderUiFlag, commandParam);
        }

        public void Clear()
        {
            if (_detectRenderUiCommands != null)
            {
                // Drains every queue and then removes all keys, so later Enqueue calls find no
                // queue and drop their commands until Start runs again.
                var items = _detectRenderUiCommands.Values.ToArray();
                foreach (var item in items)
                {
                    if (item == null)
                        continue;

                    while (item.TryDequeue(out _)) { }
                }
                _detectRenderUiCommands.Clear();
            }

            if (_ccdRenderImageCommands != null)
            {
                var items = _ccdRenderImageCommands.Values.ToArray();
                foreach (var item in items)
                {
                    if (item == null)
                        continue;

                    while (item.TryDequeue(out _)) { }
                }
                _ccdRenderImageCommands.Clear();
            }
        }

        /// <summary>
        /// Dispose only clears the queues; it does not cancel the consumer threads, which Stop
        /// does.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }
    }
}
