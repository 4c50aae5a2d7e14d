/*
 * Runs one long-lived capture task per image process flow of the current project, fetches images
 * from that flow's camera, and puts them into per-CCD CapturedImageQueue instances for downstream
 * consumers. Start builds the queues, a map from trigger input channel to CCD indexes, and a
 * command queue for each soft-trigger flow. Hard-trigger flows instead get their trigger source
 * set, and their task drains the camera buffer before polling. Soft-trigger tasks wait for
 * commands from EnqueueCaptureCommand and capture every camera config of the flow in one locked
 * pass, while hard-trigger tasks poll one config at a time and rotate through the configs.
 * FetchSingleImage is the common path: it drives zoom lens, lights and camera parameters,
 * triggers, fetches, stamps the capture time and preprocesses. Stop cancels the tasks and disposes
 * the queues, and Start must run again to rebuild all state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Camera.Default;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.IOController;
using SysaLix.EVSCore.Light;
using SysaLix.EVSCore.Peripheral;
using SysaLix.EVSCore.ZoomLens;
using SysaLix.EVSLib.ConcurrentCollection;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;
using SysaLix.PluginCore.Json;
using SysaLix.PluginCore.Plugin;
using SysaLix.Log;
using SysaLix.EVSCore.Project;

namespace SysaLix.EVSLib.Cameras
{
    /// <summary>
    /// All state is static, so only one capture session exists per process; IsStarted makes a
    /// second Start return at once instead of building a second set of tasks and queues.
    /// </summary>
    public static class CameraCaptureImageMgr
    {
        #region ====== 公共属性 ======
        /// <summary>
        /// Becomes true only after Start has gone through every flow without throwing, and false at
        /// the end of Stop; EnqueueCaptureCommand refuses commands while it is false.
        /// </summary>
        public static bool IsStarted { get; private set; } = false;

        /// <summary>
        /// 图像捕获事件（发生在图像进队列之前）
        /// </summary>
        public delegate void OnBeforeEnqueuingImage(ICapturedImage CapturedImage);
        /// <summary>
        /// A single assignable delegate rather than an event. When it is set,
        /// TryEnqueueCaptureQueue calls it instead of Enqueue, so the image reaches
        /// CapturedImageQueues only if the handler calls Enqueue itself.
        /// </summary>
        public static OnBeforeEnqueuingImage BeforeEnqueuingImageHandler { get; set; }

        /// <summary>
        /// 触发取图之前
        /// </summary>
        public static event EventHandler<FetchImageCameraConfigInfo> BeforeFetchingImageHandler;

        /// <summary>
        /// 取图完成之后
        /// </summary>
        public static event EventHandler<FetchImageCameraConfigInfo> AfterFetchingImageHandler;

        /// <summary>
        /// 相机取图动作完成之后
        /// </summary>
        public static event EventHandler<FetchImageCameraConfigInfo> AfterCameraFetchingActionHandler;

        /// <summary>
        /// 图像处理消费者模式
        /// </summary>
        /// <remarks>0-触发方式;1-轮询方式</remarks>
        public static int CapturedImageConsumerMode = 1;

        /// <summary>
        /// 相机采集指令队列
        /// </summary>
        public static Dictionary<int, SemaphoreSlimQueueWorker<FetchCommandParam>> CaptureCommandQueue = new Dictionary<int, SemaphoreSlimQueueWorker<FetchCommandParam>>();

        /// <summary>
        /// CCD==>IO映射表
        /// </summary>
        public static SortedDictionary<int, List<int>> CameraIo4ImageProcessFlow
        {
            // Before Start has run, this returns a fresh empty dictionary on every read, so
            // callers never get null, but anything they add to it is lost. After Start, it returns
            // the live map, keyed by trigger input channel, with CCD indexes listed in flow start
            // order.
            get { return _cameraIo4ImageProcessFlow ?? new SortedDictionary<int, List<int>>(); }
        }

        /// <summary>
        /// 已拍摄图像队列
        /// </summary>
        public static ConcurrentDictionary<int, CapturedImageQueue> CapturedImageQueues = new ConcurrentDictionary<int, CapturedImageQueue>();
        #endregion

        #region ====== 私有变量 ======
        /// <summary>
        /// Recreated on every Start because a cancelled source cannot be reset; Stop cancels it to
        /// end every capture task.
        /// </summary>
        private static CancellationTokenSource _cameraTokenSource;
        /// <summary>
        /// Copy of the token read by every task loop and by each command-queue Take; Start assigns
        /// it before any flow's task is created, so each task sees the current session's token.
        /// </summary>
        private static CancellationToken _cameraTokenSourceToken;
        /// <summary>
        /// One entry is appended per started flow; Stop waits on all of them for up to one second
        /// and then clears the list.
        /// </summary>
        private static List<Task> _cameraTasks = new List<Task>();
        /// <summary>
        /// Backing field for CameraIo4ImageProcessFlow, replaced with a new map on each Start.
        /// </summary>
        private static SortedDictionary<int, List<int>> _cameraIo4ImageProcessFlow;
        /// <summary>
        /// Holds one entry per hard-trigger CCD, which is false when the flow starts and set to
        /// true by that CCD's task once the camera buffer has been drained. Soft-trigger CCDs never
        /// get an entry, so with only soft triggers WaitForClearingCachedImage returns at once.
        /// </summary>
        private static readonly Dictionary<int, bool> _flag4CacheImageCleared = new Dictionary<int, bool>();//标识敲flash是否清空帧缓存

        //这两个在一次取图中该值不会changed，可以让某些逻辑执行一次
        private static IOControlSetting _ioControllerSetting;
        /// <summary>
        /// Looked up through a null-conditional factory call, so it can be null when no IO
        /// controller factory is registered; FetchSingleImage only signals through it when it is
        /// not null. The setting above is loaded once per Start.
        /// </summary>
        private static IIOController _iOController;

        //当前的照明设置
        private static LightControllerSetting _lightingControllerSetting;
        
        /// <summary>
        /// Milliseconds each Take on a soft-trigger command queue may block, so a task with no
        /// commands re-checks cancellation about every half second plus its 30 ms loop sleep.
        /// </summary>
        public const int CaptureCommandTakeTimeout = 500;
        #endregion

        /// <summary>
        /// Native call that returns the number of the processor the calling thread is running on at
        /// that moment; it is only used in the log line at the end of FetchSingleImage.
        /// </summary>
        [DllImport("ntdll.dll", EntryPoint = "NtGetCurrentProcessorNumber", CharSet = CharSet.Auto)]
        public static extern uint NtGetCurrentProcessorNumber();
        #region ====== 启动和停止 ======
        /// <summary>
        /// Settings are read once here; later changes to the IO or light controller settings take
        /// effect only after Stop and a new Start. On an exception the error is logged, false is
        /// returned and IsStarted stays false.
        /// </summary>
        public static bool Start()
        {
            try
            {
                if (IsStarted)
                {
                    return true;
                }
                // The token must exist before any flow is started, because each
                // StartImageProcessFlow call creates a task bound to it.
                _cameraTokenSource = new CancellationTokenSource();
                _cameraTokenSourceToken = _cameraTokenSource.Token;

                _cameraIo4ImageProcessFlow = new SortedDictionary<int, List<int>>();
                _ioControllerSetting = ProjectManager.CurrentProject.LoadSetting<IOControlSetting>(ProjectSettingType.IOControlSetting);
                _iOController = PluginManager.Instance.GetFactory<IIOControllerFactory>()?.GetController(_ioControllerSetting.Model.Id);
                _lightingControllerSetting = ProjectManager.CurrentProject.LoadSetting<LightControllerSetting>(ProjectSettingType.LightControllerSetting);

                // Cleared because StartImageProcessFlow uses Add, which would throw on an index
                // left over from a previous run.
                _flag4CacheImageCleared.Clear();
                // Each flow gets its own queue and task, so flows are captured independently of
                // each other.
                foreach (var imageProcessFlow in ProjectManager.CurrentProject.ImageProcessFlowMap.Values)
                {
                    StartImageProcessFlow(imageProcessFlow);
                }

                IsStarted = true;
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"相机取图相关初始化操作出错:{ex.Message}", ex);
                return false;
            }
        }

        /// <summary>
        /// 启动ccd相机工作流
        /// </summary>
        private static void StartImageProcessFlow(ImageProcessFlowConfig imageProcessFlow)
        {
            try
            {
                ICamera camera = imageProcessFlow.Camera;
                // Only the first camera config decides the flow's trigger mode, input channel and
                // hardware trigger source; the other configs share that mode.
                Trigger triggerInfo = imageProcessFlow.CameraConfigs[0].TriggerInfo;
                int inputChannel = triggerInfo.InputChannel;
                // The queue's Sequence starts at this value, and each capture pass uses Sequence +
                // 1. For example, an initial value of 41 makes the first image carry sequence 42.
                long initialSequence = MainDetectMgr.GetInitSequence(imageProcessFlow.MonitorPort);

                // TryAdd leaves an existing queue for the same index untouched instead of
                // replacing it.
                CapturedImageQueues.TryAdd(imageProcessFlow.Index, new CapturedImageQueue(initialSequence, imageProcessFlow.Index));

                // Several flows can listen on the same input channel, so each channel maps to a
                // list of CCD indexes.
                if (!_cameraIo4ImageProcessFlow.ContainsKey(inputChannel))
                {
                    _cameraIo4ImageProcessFlow.Add(inputChannel, new List<int>());
                }
                _cameraIo4ImageProcessFlow[inputChannel].Add(imageProcessFlow.Index);

                // Soft-trigger flows are driven by commands, so they need a command queue; the
                // task looks up this queue by CCD index when it starts.
                if (!triggerInfo.IsHardTrigger)
                {
                    if (!CaptureCommandQueue.ContainsKey(imageProcessFlow.Index))
                    {
                        CaptureCommandQueue.Add(imageProcessFlow.Index, new SemaphoreSlimQueueWorker<FetchCommandParam>());
                    }
                }
                else
                {
                    // A hard-trigger camera is switched to its external trigger source once, here,
                    // instead of on every capture.
                    var setTriggerRet = camera.SetTriggerSource(triggerInfo.TriggerSource);
                    LoggerHelper.Debug($"CCD{imageProcessFlow.Index}-相机：{camera.Id} 硬触发({triggerInfo.TriggerSource})设置完成：{setTriggerRet}");
                    // Registers the CCD as not yet drained. Add throws if the index is already
                    // present, and the catch below logs that.
                    _flag4CacheImageCleared.Add(imageProcessFlow.Index, false);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"CCD{imageProcessFlow.Index}-相机({imageProcessFlow.Name})取图相关初始化操作出错:{ex.Message}", ex);
            }

            // The task is started outside the try, so it runs even when the setup above threw.
            Task cameraTask = StartCaptureImageTask(imageProcessFlow);
            _cameraTasks.Add(cameraTask);
        }

        /// <summary>
        /// 停止相机
        /// </summary>
        public static void Stop()
        {
            // Calling Stop when not started does nothing, so repeated calls are harmless.
            if (!IsStarted)
            {
                return;
            }
            // Tasks are cancelled and awaited first, then the image queues and the command queues
            // are disposed and cleared.
            ClearCapturedImageTask();
            ClearCapturedImageQueue();
            ClearCaptureCommandQueue();
            IsStarted = false;
        }

        private static void ClearCapturedImageTask()
        {
            // Cancelling wakes tasks blocked in Take and ends each task loop at its next
            // cancellation check.
            _cameraTokenSource?.Cancel();
            // The one-second limit bounds how long Stop blocks. The boolean result is not checked,
            // so a task still inside a capture after one second is not waited for.
            Task.WaitAll(_cameraTasks.ToArray(), 1000);
            _cameraTasks.Clear();
        }

        private static void ClearCapturedImageQueue()
        {
            foreach (var capturedImgQueue in CapturedImageQueues.Values)
            {
                // Each queue is disposed before the dictionary is emptied, so no reference to a
                // live queue remains after Stop.
                capturedImgQueue?.Dispose();
            }
            CapturedImageQueues.Clear();
        }

        private static void ClearCaptureCommandQueue()
        {
            foreach (var cmdQueue in CaptureCommandQueue.Values)
            {
                // Disposing the workers releases their wait handles after the tasks that used them
                // have been cancelled.
                cmdQueue?.Dispose();
            }
            CaptureCommandQueue.Clear();
        }

        /// <summary>
        /// Returns true at once when no hard-trigger CCD exists. Otherwise it polls every 10 ms
        /// until every hard-trigger task has drained its camera buffer. A timeout of zero or less
        /// waits without limit, and false means the timeout was reached first.
        /// </summary>
        public static bool WaitForClearingCachedImage(int waitTimeoutInMs = -1)
        {
            if (_flag4CacheImageCleared.Count > 0)
            {
                bool isAll = false;//如果只有一个相机，不进入while，而调用方又将马上删除该变量，将导致调用方异常
                try
                {
                    // Enumerating a plain Dictionary can throw if another thread writes to it
                    // meanwhile; the exception is logged and the state is treated as not yet
                    // cleared.
                    isAll = _flag4CacheImageCleared.All(x => x.Value);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Warn("while之前抛错," + ex.Message);
                }

                DateTime tp1 = DateTime.Now;
                int waitingTime = 0;
                while(!isAll)
                {
                    Thread.Sleep(10);
                    try
                    {
                        isAll = _flag4CacheImageCleared.All(x => x.Value);
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Warn("while里面抛错," + ex.Message);
                    }
                    // Elapsed time is measured from the first check, not from each poll.
                    waitingTime = (int)(DateTime.Now - tp1).TotalMilliseconds;
                    if (waitTimeoutInMs > 0 && waitingTime >= waitTimeoutInMs) 
                    {
                        // Setting isAll here only ends the loop; whether this was a timeout is
                        // decided by the check below.
                        isAll = true;
                    }
                }

                // Reports a timeout whenever the elapsed time reached the limit. For example, with
                // a 200 ms limit, if the flags turn true in the same poll that reaches 200 ms,
                // false is still returned.
                if (waitTimeoutInMs > 0 && waitingTime >= waitTimeoutInMs)
                {
                    return false;
                }
                return true;
            }
            return true;
        }
        #endregion

        #region ====== Task ======

        /// <summary>
        /// 启动相机Task
        /// </summary>
        private static Task StartCaptureImageTask(ImageProcessFlowConfig imageProcess)
        {
            // LongRunning asks the default scheduler for a dedicated thread, since each loop
            // blocks for the whole session. If the token is already cancelled, the task never runs
            // its body.
            return Task.Factory.StartNew((data) =>
            {
                // The flow is passed as task state instead of being captured, and a state of the
                // wrong type ends the task at once.
                var currentCCDConfig = data as ImageProcessFlowConfig;
                if (currentCCDConfig == null)
                {
                    return;
                }

                // These two values live across loop iterations and are passed by ref to
                // FetchImagesInternalByHardTrigger, which advances the config rotation and the
                // sequence between polls.
                int hardTriggerCameraConfigIndex = -1;//硬触发取图需要在该作用域定义
                long currentSequence = -1;
                try
                {
                    //设置关联CPU
                    Common.Util.SetCurrentThreadAffinity(currentCCDConfig.Index);

                    bool isHardTrigger = currentCCDConfig.CameraConfigs[0].TriggerInfo.IsHardTrigger;
                    // The logged value 1 << Index is the affinity bit for that CPU; for example,
                    // CCD index 3 gives mask 8.
                    LoggerHelper.Info($"CCD({currentCCDConfig.Name}), TriggerMode:{(isHardTrigger ? "硬触发" : "软触发")} 相机取图线程开启, ThreadPriority:{Thread.CurrentThread.Priority}，运行在 CPU#：{currentCCDConfig.Index} UintPtr：{(1 << currentCCDConfig.Index)}");

                    SemaphoreSlimQueueWorker<FetchCommandParam> cameraCommandQueue = null;
                    if (!isHardTrigger)
                    {
                        // The indexer throws when no command queue was registered for this index;
                        // the outer catch logs this and the task ends.
                        cameraCommandQueue = CaptureCommandQueue[currentCCDConfig.Index];
                    }

                    #region ====== 硬触发(##通过硬触发接口定时拍图，而不断的相机是否有触发进而去图，防止相机无触发跨行了 ##) ======
                    // Before hard-trigger polling starts, frames already buffered in the camera
                    // are fetched and discarded so they are not queued as new images.
                    if (currentCCDConfig.CameraConfigs[0].TriggerInfo.IsHardTrigger)
                    {
                        int initHardTriggerCameraConfigIndex = 0;
                        // Fetches repeatedly until one fetch fails, meaning the buffer is empty.
                        // The loop counter is passed as the sequence, config index 0 is used, and
                        // preprocessing is off. The logged count includes the failing call, so two
                        // stale frames give three calls and a log of 3.
                        do
                        {
                            var ret = FetchSingleImage(new FetchSingleImageParam(initHardTriggerCameraConfigIndex, currentCCDConfig.Index, 0, false, false), 
                                currentCCDConfig.Camera, currentCCDConfig.CameraConfigs[0]);
                            initHardTriggerCameraConfigIndex++;
                            if (!ret.Success) break;
                        } while (true);

                        LoggerHelper.Info($"CCD({currentCCDConfig.Name}) 取图前清空相机缓存图片：{initHardTriggerCameraConfigIndex}");
                        // From this point on, WaitForClearingCachedImage treats this CCD as
                        // drained.
                        _flag4CacheImageCleared[currentCCDConfig.Index] = true;

                        //hardTriggerCameraConfigIndex原则上一定是0，无需在取图时HardTrigger
                        hardTriggerCameraConfigIndex = 0;

                        CapturedImageQueue capturedImageQueue;
                        // If the queue is missing, the task returns without setting a sequence, so
                        // this CCD never captures this session.
                        if (!CapturedImageQueues.TryGetValue(currentCCDConfig.Index, out capturedImageQueue))
                        {
                            LoggerHelper.Error($"CCD({currentCCDConfig.Name}) 图像生产队列获取失败!");
                            return;
                        }
                        //取图的准备，sequence传到相机中
                        currentSequence = capturedImageQueue.Sequence + 1;

                        // With several configs, config 0 is forced onto the camera so the rotation
                        // starts from a known parameter set; with a single config, no parameters
                        // are written here.
                        if (currentCCDConfig.CameraConfigs.Count > 1)
                        {
                            SetCameraConfig(currentCCDConfig.Index, 0, currentCCDConfig.Camera, currentCCDConfig.CameraConfigs[hardTriggerCameraConfigIndex], forceChange: true);
                        }
                        LoggerHelper.Debug($"硬触发设置相机参数配置CCDIndex:{currentCCDConfig.Index}, CameraConfigIndex:{hardTriggerCameraConfigIndex}");
                    }
                    #endregion

                    // Each pass sleeps 30 ms, which limits how often a hard-trigger camera is
                    // polled and adds that much latency between soft-trigger commands.
                    while (!_cameraTokenSourceToken.IsCancellationRequested)
                    {
                        Thread.Sleep(30);

                        // A null command queue marks a hard-trigger flow, because only
                        // soft-trigger flows were given one above.
                        if (cameraCommandQueue == null)
                        {
                            FetchImagesInternalByHardTrigger(currentCCDConfig, ref hardTriggerCameraConfigIndex, ref currentSequence);
                        }
                        else
                        {
                            FetchCommandParam cmd;
                            // The command's content is not used; each successful Take causes one
                            // full pass over all camera configs of the flow.
                            if (cameraCommandQueue.Take(out cmd, _cameraTokenSourceToken, CaptureCommandTakeTimeout))
                            {
                                FetchImagesInternal(currentCCDConfig);
                            }
                        }
                    }
                    LoggerHelper.Info($"CCD({currentCCDConfig.Name}), TriggerMode:{(isHardTrigger ? "硬触发" : "软触发")} 相机取图线程结束");
                }
                catch (Exception ex)
                {
                    // Any exception that escapes ends this task; the flow captures nothing more
                    // until Stop and Start.
                    LoggerHelper.Error($"CCD({currentCCDConfig.Name})，相机取图线程执行出错:{ex.Message}", ex);
                }
            }, imageProcess, _cameraTokenSourceToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// 取图相机指令入队
        /// </summary>
        /// <param name="command"></param>
        public static bool EnqueueCaptureCommand(FetchCommandParam command)
        {
            // Commands are rejected before Start, after Stop, and for hard-trigger CCDs, which
            // have no command queue.
            if (!IsStarted || CaptureCommandQueue == null)
            {
                return false;
            }
            SemaphoreSlimQueueWorker<FetchCommandParam> cameraCommandQueue;
            if (!CaptureCommandQueue.TryGetValue(command.CcdIndex, out cameraCommandQueue))
            {
                return false;
            }
            // Returns the worker's Add result, so the caller learns whether the command was
            // accepted.
            return cameraCommandQueue.Add(command);
        }

        /// <summary>
        /// 相机恢复，重新启动并配置相机
        /// </summary>
        /// <param name="imageProcessFlow"></param>
        private static void CameraRecoup(ImageProcessFlowConfig imageProcessFlow)
        {
        }
        #endregion


        #region ====== CCD 取图处理 ======

        /// <summary>
        /// 内部使用，由硬触发取图线程的Task调用
        /// </summary>
        [Obsolete("弃用，使用 FetchImagesInternal 替换", true)]
        private static bool TriggerCapture(ImageProcessFlowConfig imageProcessFlow)
        {
            return false;
        }


        /// <summary>
        /// 将获取的缓存图像放置在队列中，用于循环消费
        /// </summary>
        /// <param name="capturedImage"></param>
        /// <returns></returns>
        private static bool TryEnqueueCaptureQueue(ICapturedImage capturedImage)
        {
            // Shared by both capture loops; it records the image's sequence on the CCD queue
            // before the image is handed on.
            LoggerHelper.Info($"相机序号{capturedImage.Sequence}，CCDIndex={capturedImage.CCDIndex}，准备加入图像到队列");
            var ccdIndex = capturedImage.CCDIndex;

            if (!CapturedImageQueues.ContainsKey(ccdIndex))
            {
                LoggerHelper.Warn($"CCD{ccdIndex}的图像队列已经释放");
                return false;
            }
            // Stored even when the handler path is taken, so the next soft-trigger pass uses this
            // value + 1.
            CapturedImageQueues[ccdIndex].Sequence = capturedImage.Sequence;
            // Without a handler, the image goes straight into the CCD's queue through Enqueue.
            if (BeforeEnqueuingImageHandler == null)
            {
                return Enqueue(capturedImage);
            }

            LoggerHelper.Info($"相机序号{capturedImage.Sequence}，CCDIndex={capturedImage.CCDIndex}，BeforeEnqueuingImageHandler()执行开始");
            var tp1 = DateTime.Now;
            // The handler runs synchronously on the capture thread and its duration is logged.
            // This path returns true whatever the handler does.
            BeforeEnqueuingImageHandler(capturedImage);
            var tp2 = DateTime.Now;
            LoggerHelper.Info($"相机序号{capturedImage.Sequence}，CCDIndex={capturedImage.CCDIndex}，BeforeEnqueuingImageHandler()执行完成，耗时(ms): {(tp2 - tp1).TotalMilliseconds:F0}");
            return true;
        }

        /// <summary>
        /// 将获取的缓存图像放置在队列中，用于循环消费
        /// </summary>
        /// <param name="capturedImage"></param>
        /// <returns></returns>
        public static bool Enqueue(ICapturedImage capturedImage)
        {
            // Public so that a BeforeEnqueuingImageHandler can put the image into the queue
            // itself.
            var index = capturedImage.CCDIndex;
            if (!CapturedImageQueues.ContainsKey(index))
            {
                LoggerHelper.Warn($"CCD{index}的图像队列已经释放");
                return false;
            }

            // The queue's Add result decides success; a refused image is logged and reported as
            // false.
            if (!CapturedImageQueues[index].Add(capturedImage))
            {
                LoggerHelper.Error($"{capturedImage.Sequence} CCD{index}-{capturedImage.CameraConfigIndex} 相机触发取图后添加队列失败!");
                return false;
            }

            LoggerHelper.Debug($"Enqueue Image, Sequence: {capturedImage.Sequence}, CCD{index}-{capturedImage.CameraConfigIndex}");

            // In mode 0, consumers are notified through CaptureImageFinished after each image, on
            // the capture thread. In the default mode 1, no event is raised and consumers poll the
            // queues.
            if (CapturedImageConsumerMode == 0)
            {
                OnCaptureImageFinished(new FetchImageResultEventArgs() { CcdIndex = index });
            }

            LoggerHelper.Debug($"{capturedImage.Sequence} CCD{index}-{capturedImage.CameraConfigIndex} 相机触发取图后添加队列成功! {capturedImage.BitmapImage!=null}");

            return true;
        }


        /// <summary>
        /// 取单次1组图像
        /// </summary>
        /// <param name="imageProcessFlow"></param>
        /// <returns></returns>
        private static void FetchImagesInternal(ImageProcessFlowConfig imageProcessFlow)
        {
            // Runs one soft-trigger pass: every camera config of the flow is captured in order
            // under the same sequence, then the zoom lens is reset and the output IO is signalled.
            try
            {
                ICamera camera = imageProcessFlow.Camera;
                // Locking the camera object keeps this pass from interleaving with FetchImages or
                // a hard-trigger capture on the same camera.
                lock (camera)
                {
                    CapturedImageQueue capturedImageQueue;
                    if (!CapturedImageQueues.TryGetValue(imageProcessFlow.Index, out capturedImageQueue) && !_cameraTokenSourceToken.IsCancellationRequested)
                    {
                        LoggerHelper.Error($"CCD{imageProcessFlow.Index} 图像生产队列获取失败!");
                        return;
                    }

                    //取图的准备，sequence传到相机中
                    var monitorPort = imageProcessFlow.MonitorPort;
                    // One sequence is shared by every config of the pass. For example, queue
                    // Sequence 41 gives 42 for configs 0, 1 and 2 alike.
                    long sequence = capturedImageQueue.Sequence + 1;

                    List<bool> captureResultList = new List<bool>();
                    for (int configIndex = 0; configIndex < imageProcessFlow.CameraConfigs.Count; configIndex++)
                    {
                        var start = DateTime.Now;
                        ICameraConfig cameraConfig = imageProcessFlow.CameraConfigs[configIndex];
                        FetchSingleImageParam fetchImageParam = new FetchSingleImageParam(sequence, imageProcessFlow.Index, configIndex, false, false);
                        OperationResult<ICapturedImage> fetchImageResult = FetchSingleImage(fetchImageParam, camera, cameraConfig);

                        // tryTakePhoto counts all attempts, including the first. With
                        // RetryTimes4CameraCapturingImage set to 3, there are at most three calls;
                        // a setting of 1 or less means no retry.
                        var tryTakePhoto = 1;
                        if (!fetchImageResult.Success && !cameraConfig.TriggerInfo.IsHardTrigger)
                        {
                            int retryTimes = AppSetting.Instance.RetryTimes4CameraCapturingImage;
                            while (!fetchImageResult.Success && tryTakePhoto < retryTimes)//note:这里仅 Vimba Camera跑
                            {
                                tryTakePhoto++;
                                LoggerHelper.Info($"{fetchImageParam} 第{tryTakePhoto}次尝试取图");
                                fetchImageResult = FetchSingleImage(fetchImageParam, camera, cameraConfig);
                            }
                        }

                        // A failed soft-trigger capture is replaced by a gray error bitmap of the
                        // camera's size, so every config still yields an image in the set. Success
                        // stays false and the failure message is kept on the image.
                        if (!fetchImageResult.Success && !cameraConfig.TriggerInfo.IsHardTrigger)
                        {
                            var tickCount = Environment.TickCount;
                            Bitmap bitmap = ImageUtility.CreateErrorGrayBitmap((int)camera.Width, (int)camera.Height, "Error");
                            bitmap.Tag = $"{sequence} | {imageProcessFlow.Index}-{configIndex} | Error";
                            fetchImageResult.Data = new CapturedImage(camera.Id, imageProcessFlow.Index, configIndex, bitmap, sequence)
                            {
                                ErrorMessage = fetchImageResult.Message,
                                Preprocessors = cameraConfig.Preprocessors,
                            };
                            fetchImageResult.Message += "出错后自动补偿图片";
                            LoggerHelper.Warn($"{fetchImageParam} 取图尝试:{tryTakePhoto}次后失败，自动补偿图片。{Environment.TickCount - tickCount}ms");
                        }
                        // Sequence and the display tag are set here because FetchSingleImage
                        // creates the image with sequence 0.
                        if (fetchImageResult.Success)
                        {
                            fetchImageResult.Data.Sequence = sequence;
                            fetchImageResult.Data.DisplayImage.Tag = $"{sequence} | {imageProcessFlow.Index}-{configIndex}";
                            var stop = DateTime.Now;
                            LoggerHelper.Info($"{fetchImageParam} 取图成功,共尝试:{tryTakePhoto}次，耗时(ms)：{((stop - start).TotalMilliseconds):F0}");
                        }
                        // Successful images and soft-trigger substitutes are queued; a failed
                        // hard-trigger config yields no image.
                        if (fetchImageResult.Success || !cameraConfig.TriggerInfo.IsHardTrigger)
                        {
                            // The flow's monitor port is attached so consumers know which IO
                            // output the image belongs to.
                            fetchImageResult.Data.FeedIo = monitorPort;//捕获图像输出IO口
                            TryEnqueueCaptureQueue(fetchImageResult.Data);
                        }

                        // Substitutes count as failures, so the IO signal below receives true only
                        // when every config succeeded on its own.
                        captureResultList.Add(fetchImageResult.Success);
                    }
                    // Both steps run once per pass and still inside the camera lock.
                    ZoomLensMoveDefaultAfterFinishedCapture(imageProcessFlow, sequence);
                    SignalOutputAfterFinishedCapture(imageProcessFlow, captureResultList.All(x => x), sequence);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"CCD{imageProcessFlow?.Index} 取图出错(未知异常)：{ex.Message}!", ex);
            }
        }

        /// <summary>
        /// 硬触发情况下取图,该线程需要硬触发取图与IO业务Task协作，线程运行期间若cpu过载可能问题，暂时通过提高该线程优先级解决
        /// </summary>
        /// <param name="imageProcessFlow"></param>
        /// <param name="hardTriggerCameraConfigIndex"></param>
        /// <returns></returns>
        private static void FetchImagesInternalByHardTrigger(ImageProcessFlowConfig imageProcessFlow, ref int hardTriggerCameraConfigIndex, ref long currentSequence)
        {
            // Captures one config per call. A failure, such as no trigger having arrived yet,
            // leaves the index and the sequence unchanged, so the next poll tries the same config
            // again.
            try
            {
                ICamera camera = imageProcessFlow.Camera;
                lock (camera)
                {
                    CapturedImageQueue capturedImageQueue;
                    if (!CapturedImageQueues.TryGetValue(imageProcessFlow.Index, out capturedImageQueue) && !_cameraTokenSourceToken.IsCancellationRequested)
                    {
                        LoggerHelper.Error($"CCD({imageProcessFlow.Name}) 图像生产队列获取失败!");
                        return;
                    }

                    var monitorPort = imageProcessFlow.MonitorPort;
                    // The sequence comes from the task's ref variable rather than from the queue,
                    // so it advances only through the rotation below.
                    long sequence = currentSequence;
                    ICameraConfig cameraConfig = imageProcessFlow.CameraConfigs[hardTriggerCameraConfigIndex];
                    FetchSingleImageParam fetchImageParam = new FetchSingleImageParam(sequence, imageProcessFlow.Index, hardTriggerCameraConfigIndex, false, false);
                    // For a hard-trigger config, FetchSingleImage only waits up to the fetch
                    // timeout for a frame; no soft trigger is sent.
                    OperationResult<ICapturedImage> fetchImageResult = FetchSingleImage(fetchImageParam, camera, cameraConfig);

                    if (fetchImageResult.Success)
                    {
                        fetchImageResult.Data.Sequence = sequence;
                        fetchImageResult.Data.DisplayImage.Tag = $"{sequence} | {imageProcessFlow.Index}-{hardTriggerCameraConfigIndex}";
                        fetchImageResult.Data.FeedIo = monitorPort;
                        TryEnqueueCaptureQueue(fetchImageResult.Data);

                        // Configs are rotated after each image, and the sequence advances when the
                        // index wraps. For example, with 3 configs and sequence 100, configs 0, 1
                        // and 2 are captured as 100, then the index returns to 0 and the sequence
                        // becomes 101.
                        if (imageProcessFlow.CameraConfigs.Count > 1)
                        {
                            hardTriggerCameraConfigIndex = hardTriggerCameraConfigIndex + 1;
                            hardTriggerCameraConfigIndex = hardTriggerCameraConfigIndex % imageProcessFlow.CameraConfigs.Count;
                            //毫秒级别的线程序列增加没有问题
                            if(hardTriggerCameraConfigIndex == 0)
                            {
                                currentSequence = currentSequence + 1;
                            }
                            // The next config's parameters are written only where they differ,
                            // ready for the next hardware trigger.
                            SetCameraConfig(imageProcessFlow.Index, hardTriggerCameraConfigIndex, camera, imageProcessFlow.CameraConfigs[hardTriggerCameraConfigIndex], forceChange: false);
                            LoggerHelper.Debug($"硬触发设置相机参数配置CCD({imageProcessFlow.Name}), CameraConfigIndex:{hardTriggerCameraConfigIndex}");
                        }
                        else
                        {
                            // With a single config, every image gets its own sequence.
                            currentSequence = currentSequence + 1;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("CCD(" + imageProcessFlow.Name + ") 硬触发取图出错(未知异常)：" + ex.Message + "!", ex);
            }
        }

        /// <summary>
        /// 取一组图像，单幅或多幅图像（一个工位可能有多个拍照点），建议外部调用
        /// </summary>
        /// <param name="imageProcessFlow"></param>
        /// <returns></returns>
        public static FetchImageResult FetchImages(ImageProcessFlowConfig imageProcessFlow, bool forceSoftTrigger = false)
        {
            // A synchronous capture for callers outside the task loops: images are returned
            // instead of queued, with preprocessing on and no error substitutes.
            FetchImageResult captureImages = new FetchImageResult();
            ICamera camera = imageProcessFlow.Camera;
            lock (camera)
            {
                for (int configIndex = 0; configIndex < imageProcessFlow.CameraConfigs.Count; configIndex++)
                {
                    ICameraConfig cameraConfig = imageProcessFlow.CameraConfigs[configIndex];
                    var tryTimeInMs = Environment.TickCount;
                    // This constructor takes no sequence, so the images keep sequence 0; the last
                    // argument turns on automatic preprocessing.
                    var fetchImageParam = new FetchSingleImageParam(imageProcessFlow.Index, configIndex, forceSoftTrigger, true);
                    OperationResult<ICapturedImage> fetchImageResult = FetchSingleImage(fetchImageParam, camera, cameraConfig);
                    var tryTakePhoto = 1;
                    // Retries depend on the config's own trigger mode, so a hard-trigger config
                    // fetched with forceSoftTrigger gets a single attempt.
                    if (!cameraConfig.TriggerInfo.IsHardTrigger)
                    {
                        int retryTimes = AppSetting.Instance.RetryTimes4CameraCapturingImage;
                        if (!fetchImageResult.Success)
                        {
                            while (!fetchImageResult.Success && tryTakePhoto < retryTimes)//note:这里仅 Vimba Camera跑
                            {
                                tryTakePhoto++;
                                LoggerHelper.Error($"{fetchImageParam} 第{tryTakePhoto}次尝试取图");
                                fetchImageResult = FetchSingleImage(fetchImageParam, camera, cameraConfig);
                            }
                        }
                    }


                    // Failed configs are left out, so Images can hold fewer entries than there are
                    // configs.
                    if (fetchImageResult.Success)
                    {
                        LoggerHelper.Info($"{fetchImageParam} 取图成功,共尝试:{tryTakePhoto}次，耗时(ms)：{Environment.TickCount - tryTimeInMs}");
                        captureImages.Images.Add(fetchImageResult.Data);
                    }
                };
            }

            ZoomLensMoveDefaultAfterFinishedCapture(imageProcessFlow);
            // The capture counts as OK when FetchImageResult.HasError is false; the IO output is
            // sent after the camera lock has been released.
            SignalOutputAfterFinishedCapture(imageProcessFlow, !captureImages.HasError);
            return captureImages;
        }

        /// <summary>
        /// 按照相机配置取一张图，并进行后续设定的处理
        /// </summary>
        /// <param name="param"></param>
        /// <param name="camera"></param>
        /// <param name="cameraConfig"></param>
        /// <returns></returns>
        public static OperationResult<ICapturedImage> FetchSingleImage(FetchSingleImageParam param, ICamera camera, ICameraConfig cameraConfig)
        {
            // Order: optional switch to soft mode, zoom lens and lights, camera parameters, waits,
            // trigger, fetch, timestamp, lights off, preprocessing. The finally block restores the
            // trigger source and logs the result.
            OperationResult<ICapturedImage> retCapturedImage = null;

            Profiler profiler = new Profiler();
            var tryCatchStart = DateTime.Now;
            string logMsgPrefix = param.ToString();

            var triggerInfo = cameraConfig.TriggerInfo;
            var isOverrideHardTriggerAsSoftTrigger = triggerInfo.IsHardTrigger && param.ForceSoftTrigger;//仅在硬触发时强制软触发取图才有意义
            try
            {
                //强制软触发取图
                if (isOverrideHardTriggerAsSoftTrigger)
                {
                    // The camera runs in soft mode only for this call; the finally block switches
                    // it back to the configured hardware source.
                    camera.SetSoftTriggerMode();
                }


                IZoomLens zoomLens = null;
                ILightController lightController = null;
                // Starts with 0 so that Max below always has a value, even when no light delay is
                // added.
                List<int> delayList = new List<int> { 0 };
                int zoomLensTimeoutInMs = -1;

                // Hard-trigger configs and 3D cameras skip zoom, light and parameter setup, so
                // their parameters are not written here.
                if (triggerInfo.IsSoftwareTrigger && !camera.Is3DCamera)//仅在软触发模式下控制变焦光源，并且不作用于3D相机
                {
                    //控制变焦镜头
                    ZoomLensSetting zoomLensSetting = cameraConfig.ZoomLensSetting;
                    if (zoomLensSetting != null && !string.IsNullOrWhiteSpace(zoomLensSetting.Id))
                    {
                        if (!string.IsNullOrWhiteSpace(zoomLensSetting.Model?.Id))
                        {
                            // The zoom lens is looked up, configured and initialised on every
                            // call.
                            zoomLens = PluginManager.Instance.GetFactory<IZoomLensControllerFactory>().GetPeripheral(zoomLensSetting.Model, zoomLensSetting.Id);
                            if (zoomLens != null)
                            {
                                zoomLens.Config(zoomLensSetting);
                                if (!zoomLens.Init())
                                {
                                    LoggerHelper.Error($"{logMsgPrefix} 变焦镜头({zoomLensSetting.Model} {zoomLensSetting.Id})配置有误，初始化失败:{zoomLens.LastError} ");
                                }
                                else
                                {
                                    zoomLensTimeoutInMs = zoomLensSetting.TimeoutInMs;
                                    LoggerHelper.Debug($"{logMsgPrefix} 变焦镜头({zoomLensSetting.Id})移动到:{zoomLensSetting.Position}，Timeout:{zoomLensSetting.TimeoutInMs}ms");
                                    // The move is started asynchronously, and its end is polled
                                    // after the lights and parameters are set, so the setup steps
                                    // overlap with the move.
                                    zoomLens.GoToAsync(zoomLensSetting.Position);
                                }
                            }
                        }
                    }

                    //控制光源
                    if (cameraConfig.LightSettings != null && cameraConfig.LightSettings.Length > 0)
                    {
                        int lightWaitInMs = 0;
                        // The light controller setting is reloaded from the project on every call.
                        LightControllerSetting lightControllerSetting = ProjectManager.CurrentProject.LoadSetting<LightControllerSetting>(ProjectSettingType.LightControllerSetting);
                        // The length test repeats the enclosing condition, so the controller is
                        // always looked up inside this block.
                        lightController = cameraConfig.LightSettings.Length > 0 ? PluginManager.Instance.GetFactory<ILightControllerFactory>().GetController(lightControllerSetting.Id) : null;
                        //当相机为本地文件相机，不开启光源了
                        if (lightController != null && !(camera is LocalFileCamera))
                        {
                            lightController.Setting = lightControllerSetting;
                            if (!lightController.Init())
                            {
                                LoggerHelper.Error($"{logMsgPrefix} 光源初始化失败,Id:{lightControllerSetting.Id} ");
                            }
                            else
                            {
                                // Light delays are not added up; the longest one across channels
                                // is used.
                                lightWaitInMs = cameraConfig.LightSettings.Max(x => x.Delay);

                                foreach (var light in cameraConfig.LightSettings)
                                {
                                    var lightSetRet = lightController.OpenLight(light.Channel, light.Brightness);
                                    LoggerHelper.Debug($"{logMsgPrefix} 光源通道:{light.Channel} 打开 {lightSetRet},Brightness:{light.Brightness}, Delay:{light.Delay}ms");
                                }
                            }
                            // Added even when Init failed, in which case the value is still 0.
                            delayList.Add(lightWaitInMs);
                        }
                    }

                    // Only parameters that differ from the camera's in-memory state are written;
                    // see SetCameraConfig.
                    SetCameraConfig(param.CcdIndex, param.CcdConfigIndex, camera, cameraConfig);
                }

                //软触发-变焦、光源、延迟(LAG模式延迟)准备好后，再等待相机延迟(LAG模式延迟+高速曝光+报文交互帧同步时间)后再采集
                if (triggerInfo.IsSoftwareTrigger)
                {
                    //变焦控制
                    if ((zoomLensTimeoutInMs > 0) && (zoomLens != null))
                    {
                        //变焦移动和超时判断
                        while ((DateTime.Now - tryCatchStart).TotalMilliseconds < zoomLensTimeoutInMs && zoomLens.IsMoving() != 0)
                        {
                            // Polls until IsMoving returns 0 or until the time since the method
                            // began reaches the lens timeout, so the setup time above already
                            // counts toward that timeout.
                            Thread.Sleep(30);
                        }
                        var nowTime = (int)(DateTime.Now - tryCatchStart).TotalMilliseconds;
                        var curPosition = zoomLens.GetPosition();
                        LoggerHelper.Debug($"{logMsgPrefix} 变焦镜头({zoomLens.Id})移动结束(或超时),Current Position:{curPosition},耗时:{nowTime} ms");
                    }
                    //等待光源和曝光时间
                    int totalwaitTime = delayList.Max();// 光源延迟和曝光 取最大值
                    LoggerHelper.Debug($"{logMsgPrefix} SoftTrigger Before Delay Max {totalwaitTime}ms");
                    // The wait is measured from the start of the method. For example, light delays
                    // of 20 and 50 ms give 50; if the setup took 15 ms, about 35 ms more is waited
                    // here.
                    while ((DateTime.Now - tryCatchStart).TotalMilliseconds < totalwaitTime)
                    {
                        Thread.Sleep(10);
                    }
                }

                //触发取图
                if (triggerInfo.IsSoftwareTrigger || param.ForceSoftTrigger)
                {
                    // Raised right before the soft trigger, with a null sender. A forced soft
                    // trigger on a hard-trigger config also takes this path.
                    BeforeFetchingImageHandler?.Invoke(null, new FetchImageCameraConfigInfo(param.CcdIndex, param.CcdConfigIndex));
                    camera.SoftTrigger();

                    // The output channel is read from the camera's own Config, not from the passed
                    // config; a negative value or a missing IO controller means no signal is sent.
                    int ioChannel = camera.Config.TriggerInfo.OutputChannelAfterCameraReady;
                    if (camera.Config.TriggerInfo.OutputChannelAfterCameraReady >= 0 && _iOController != null)
                    {
                        _iOController.Signal(ioChannel, true);
                        LoggerHelper.Debug($"相机准备完成，发送信号：{ioChannel}");
                    }
                }

                // 获取图像
                if (camera.Is3DCamera)
                {
                    //获取3D相机图像，这块估计有问题，在图像处理前需要将3D图像展开为灰度图像，parentCapturedImage.DisplayImage应该是先前视角结果图像，
                    //执行多个ImageProcess之后，应该对DisplayImage最一次赋值，而此处DisplayImage可能赋值为高度场Image3D图像，应该是个List<Image3D>
                    OperationResult<Image3D> fetchImage3DResult = camera.FetchImage3D((uint)(triggerInfo.FetchTimeoutInMs + triggerInfo.TriggerDelayInUs / 1000));
                    // Timeout = fetch timeout in ms + trigger delay in µs / 1000, with integer
                    // division. For example, 1000 ms and 2500 µs give 1002.
                    retCapturedImage = new OperationResult<ICapturedImage>() { Success = fetchImage3DResult.Success, Message = fetchImage3DResult.Message };
                    retCapturedImage.Data = fetchImage3DResult.Success ? new CapturedImage(camera.Id, param.CcdIndex, param.CcdConfigIndex, fetchImage3DResult.Data, 0) { ErrorMessage = fetchImage3DResult.Message, Preprocessors = cameraConfig.Preprocessors } : null;
                }
                else
                {
                    //获取2D图像
                    OperationResult<Bitmap> fetchImageResult = camera.FetchImage((uint)(triggerInfo.FetchTimeoutInMs + triggerInfo.TriggerDelayInUs / 1000),
                        () =>
                        {
                            // This callback is handed to the camera's FetchImage; when it runs is
                            // up to the camera implementation.
                            AfterCameraFetchingActionHandler?.Invoke(null, new FetchImageCameraConfigInfo(param.CcdIndex, param.CcdConfigIndex));
                        });
                    retCapturedImage = new OperationResult<ICapturedImage>() { Success = fetchImageResult.Success, Message = fetchImageResult.Message };
                    // Data stays null on failure. Sequence is passed as 0, and the two task paths
                    // overwrite it afterwards.
                    retCapturedImage.Data = fetchImageResult.Success ? new CapturedImage(camera.Id, param.CcdIndex, param.CcdConfigIndex, fetchImageResult.Data, 0) { ErrorMessage = fetchImageResult.Message, Preprocessors = cameraConfig.Preprocessors } : null;
                    if (fetchImageResult.Success)
                    {
                        // The bitmap's Tag carries the capture time. If null, the current time is
                        // used; if a DateTime, it is used as is; otherwise its text is split at
                        // commas into DateTime ticks and a raw timestamp.
                        if(fetchImageResult.Data.Tag == null)
                        {
                            retCapturedImage.Data.CapturedTime = DateTime.Now;
                        }
                        else if(fetchImageResult.Data.Tag is DateTime)//VimbaX相机带硬件时间戳(仅拍照前3min资精确)、默认转到当日00:00
                        {
                            retCapturedImage.Data.CapturedTime = (DateTime)fetchImageResult.Data.Tag;
                        }
                        else//海康相机带硬件时间戳(拍照后即精确)
                        {
                            try
                            {
                                string[] values = fetchImageResult.Data.Tag.ToString().Split(',');
                                // With fewer than two parts, neither CapturedTime nor Timestamp is
                                // set; a parse error is logged and leaves them unchanged.
                                if (values.Length >= 2)
                                {
                                    retCapturedImage.Data.CapturedTime = new DateTime(Convert.ToInt64(values[0]));
                                    retCapturedImage.Data.Timestamp = Convert.ToInt64(values[1]);
                                }
                            }
                            catch(Exception ex)
                            {
                                LoggerHelper.Error(ex.Message, ex);
                            }
                        }
                    }
                }
                // Raised after the fetch whether or not it succeeded, so handlers must check the
                // outcome themselves.
                AfterFetchingImageHandler?.Invoke(null, new FetchImageCameraConfigInfo(param.CcdIndex, param.CcdConfigIndex));//标定之类业务，需要拿到取到的图像结果

                //关闭光源
                if (triggerInfo.IsSoftwareTrigger && lightController != null && !(camera is LocalFileCamera))
                {
                    //若光源设置了常亮则不作关闭
                    foreach (var light in cameraConfig.LightSettings)
                    {
                        // Channels marked KeepOnLighting stay lit after capture; the others are
                        // closed with a 5 ms pause after each.
                        if (!light.KeepOnLighting)
                        {
                            var setLightRet = lightController.CloseLight(light.Channel);
                            Thread.Sleep(5);
                            LoggerHelper.Debug($"{logMsgPrefix} 光源通道:{light.Channel} 关闭 {setLightRet}");
                        }
                    }
                }
                //相机图像预处理
                if (retCapturedImage.Success && param.AutoPreprocess)
                {
                    // Preprocessing runs only for a successful image when the caller asked for it
                    // and preprocessors are configured. The two task paths pass false; FetchImages
                    // passes true.
                    var isPreprocess = retCapturedImage.Data?.Preprocessors != null;
                    if (isPreprocess)
                    {
                        retCapturedImage.Data.RunPreprocess();
                    }
                }

                return retCapturedImage;
            }
            catch (Exception ex)
            {
                // An exception becomes a failed result whose message is the stack trace; the
                // finally block below still restores the trigger source.
                retCapturedImage = new OperationResult<ICapturedImage>() { Success = false, Message = ex.StackTrace ?? "" };
                return retCapturedImage;
            }
            finally
            {
                // Restores the hardware trigger source after a forced soft trigger, even when the
                // call threw.
                if (isOverrideHardTriggerAsSoftTrigger)
                {
                    camera.SetTriggerSource(triggerInfo.TriggerSource);
                }

                profiler.Stop();
                // Hard-trigger failures are not logged, because polling fails about every 30 ms
                // while no trigger arrives; soft-trigger results and hard-trigger successes are
                // logged.
                if (!triggerInfo.IsHardTrigger || retCapturedImage.Success)//方便调试
                {
                    LoggerHelper.Info($"{logMsgPrefix} 单次取图结束，Running on CPU #{NtGetCurrentProcessorNumber()}，Success:{retCapturedImage?.Success},{retCapturedImage?.Message} 耗时:{profiler.GetTotalElapsedTime()}");
                }
            }
        }

        /// <summary>
        /// 检查cameraConfig是否与相机当前参数一致，不一致则设置为cameraConfig对应的相机参数
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="cameraConfig"></param>
        /// <param name="forceChange">强制将cameraConfig相机参数绑定到相机硬件</param>
        public static void SetCameraConfig(int ccdIndex, int configIndex, ICamera camera, ICameraConfig cameraConfig, bool forceChange = false)
        {
            // The camera's in-memory Config is the reference: a parameter is written to the
            // hardware only when it differs from the target, or for every parameter when
            // forceChange is set.
            var currentCameraConfig = camera.Config.CameraParamInfo;//内存值
            var expectCameraConfig = cameraConfig.CameraParamInfo;//guard传入值

            LoggerHelper.Debug($"CCD{ccdIndex}-{configIndex}, CameraParam Setting Start, " +
            $"Before:ExposureInUs={currentCameraConfig.ExposureInUs},Gain={currentCameraConfig.Gain},Gamma={currentCameraConfig.Gamma[0]},TriggerDelayInUs={camera.Config.TriggerInfo.TriggerDelayInUs},TriggerSource={camera.Config.TriggerInfo.TriggerSource},DigitalShift={currentCameraConfig.DigitalShift}; " +
            $"CurrentConfig:ExposureInUs={expectCameraConfig.ExposureInUs},Gain={expectCameraConfig.Gain},Gamma={expectCameraConfig.Gamma[0]},TriggerDelayInUs={cameraConfig.TriggerInfo.TriggerDelayInUs},TriggerSource={cameraConfig.TriggerInfo.TriggerSource},DigitalShift={expectCameraConfig.DigitalShift};");

            var sb = new StringBuilder();
            bool setRet=false;
            if (currentCameraConfig.ExposureInUs != expectCameraConfig.ExposureInUs || forceChange)
            {
                setRet = camera.SetExposure(expectCameraConfig.ExposureInUs);
                sb.Append($"ExposureInUs={expectCameraConfig.ExposureInUs} Set {setRet}, ");
            }

            // Gain and Gamma count as equal within 0.0001, so float rounding does not cause
            // needless writes. Only the first Gamma element is compared and written.
            if (Math.Abs(currentCameraConfig.Gain - expectCameraConfig.Gain) > 0.0001f  || forceChange)
            {
                setRet = camera.SetGain(expectCameraConfig.Gain);
                sb.Append($"Gain={expectCameraConfig.Gain} Set {setRet}, ");
            }

            if (Math.Abs(currentCameraConfig.Gamma[0] - expectCameraConfig.Gamma[0])>0.0001f || forceChange)
            {
                setRet = camera.SetGamma(expectCameraConfig.Gamma[0]);
                sb.Append($"Gamma={expectCameraConfig.Gamma[0]} Set {setRet}, ");
            }

            if (currentCameraConfig.DigitalShift != expectCameraConfig.DigitalShift || forceChange)
            {
                setRet = camera.SetDigitalShift(expectCameraConfig.DigitalShift);
                sb.Append($"DigitalShift={expectCameraConfig.DigitalShift} Set {setRet} ");
            }

            // Trigger delay and source are compared against camera.Config.TriggerInfo as it
            // stands; the sync below copies only CameraParamInfo.
            if (camera.Config.TriggerInfo.TriggerDelayInUs != cameraConfig.TriggerInfo.TriggerDelayInUs || forceChange)
            {
                setRet = camera.SetTriggerDelay(cameraConfig.TriggerInfo.TriggerDelayInUs);
                sb.Append($"TriggerDelayInUs={cameraConfig.TriggerInfo.TriggerDelayInUs} Set {setRet} ");
            }

            if (camera.Config.TriggerInfo.TriggerSource != cameraConfig.TriggerInfo.TriggerSource || forceChange)
            {
                setRet = camera.SetTriggerSource(cameraConfig.TriggerInfo.TriggerSource);
                sb.Append($"TriggerSource={cameraConfig.TriggerInfo.TriggerSource} Set {setRet} ");
            }

            // An empty builder means nothing was written, so the in-memory state is left alone.
            if (sb.Length > 0)
            {
                LoggerHelper.Debug($"CCD{ccdIndex}-{configIndex}, CameraParam Setting End,{sb}");
                // A clone is stored, so later edits to the flow's config do not change what the
                // camera is recorded as holding. The copy is made even when one of the set calls
                // returned false.
                camera.Config.CameraParamInfo = cameraConfig.CameraParamInfo.SerializingClone(); //相机硬件参数修改完成后，同步到内存
            }
            else
            {
                LoggerHelper.Debug($"CCD{ccdIndex}-{configIndex}, CameraParam Setting End, Nothing Changed");
            }
        }

        /// <summary>
        /// 拍照后自动变焦镜头Reset
        /// </summary>
        private static void ZoomLensMoveDefaultAfterFinishedCapture(ImageProcessFlowConfig imageProcessFlow, long? sequence = null)
        {
            // Uses the first soft-trigger config that has a zoom lens with an Id and a model Id,
            // and moves the lens synchronously to that config's Position. Errors are logged and
            // never propagate to the capture path.
            try
            {
                var start = Environment.TickCount;
                var cameraConfig = imageProcessFlow.CameraConfigs.FirstOrDefault(x => !x.TriggerInfo.IsHardTrigger && 
                                                                                 x.ZoomLensSetting != null && 
                                                                                 !string.IsNullOrWhiteSpace(x.ZoomLensSetting.Id) && 
                                                                                 !string.IsNullOrWhiteSpace(x.ZoomLensSetting.Model?.Id));
                // Flows without such a config, including all-hard-trigger flows, return without
                // touching any lens.
                if (cameraConfig == null)
                {
                    return;
                }
                ZoomLensSetting zoomLensSetting = cameraConfig.ZoomLensSetting;
                //controll zoom lens
                IZoomLens zoomLens =  PluginManager.Instance.GetFactory<IZoomLensControllerFactory>().
                    GetPeripheral(zoomLensSetting.Model, zoomLensSetting.Id);

                if (zoomLens !=null)
                {
                    zoomLens.Config(zoomLensSetting);
                    if (!zoomLens.Init())
                    {
                        LoggerHelper.Error($"{sequence} CCD{imageProcessFlow.Index} 拍照完成后还原变焦镜头 失败，({zoomLensSetting.Model} {zoomLensSetting.Id})配置有误，初始化失败:{zoomLens.LastError} ");
                    }
                    else
                    {
                        // Blocking move, unlike the asynchronous move in FetchSingleImage; the
                        // logged time includes lookup, Init and the move.
                        zoomLens.GoTo(zoomLensSetting.Position, false);
                        LoggerHelper.Debug($"{sequence} CCD{imageProcessFlow.Index} 拍照完成后还原变焦镜头，({zoomLensSetting.Id})移动到:{zoomLensSetting.Position}，Timeout:{zoomLensSetting.TimeoutInMs}ms,耗时:{Environment.TickCount-start}ms");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"{sequence} CCD{imageProcessFlow.Index} 拍照完成后还原变焦镜头 出错:{ex.Message}", ex);
            }
        }

        /// <summary>
        /// 拍照后IO输出可以给光源控制器
        /// 无论拍照成功与否从CapturedImage.CaptureResult中拿取
        /// 需要标定和主线程检测独立，标定的拍照时没有用到ImageProcess.Flows
        /// </summary>
        /// <param name="imageProcessFlow"></param>
        /// <param name="captureOk"></param>
        private static void SignalOutputAfterFinishedCapture(ImageProcessFlowConfig imageProcessFlow, bool captureOk, long? sequence = null)
        {
            try
            {
                // Only the first config's trigger info decides whether a signal is sent and on
                // which channel.
                var cameraConfig = imageProcessFlow.CameraConfigs[0];
                Trigger triggerInfo = cameraConfig.TriggerInfo;
                // A negative channel turns off the post-capture output.
                if (triggerInfo.OutputChannelAfterFetchingImage < 0)
                {
                    return;//不需要对拍完照后的IO做处理
                }
                // Soft-trigger flows always signal, even after a failed capture; hard-trigger
                // flows signal only when captureOk is true.
                if (!triggerInfo.IsHardTrigger || (triggerInfo.IsHardTrigger && captureOk))
                {
                    // The signal is queued through IOMonitorMgr rather than written directly, and
                    // the enqueue result is only logged.
                    bool enqueuingResult = IOController.IOMonitorMgr.EnqueueOutputIoSignal(triggerInfo.OutputChannelAfterFetchingImage);
                    LoggerHelper.Debug($"{sequence} CCD{imageProcessFlow.Index} 拍摄完成后输出IO口号:{triggerInfo.OutputChannelAfterFetchingImage},{(triggerInfo.IsHardTrigger ? "HardTrigger" : "SoftTrigger")} {enqueuingResult}!");
                }
            }
            catch (Exception e)
            {
                LoggerHelper.Error($"{sequence} CCD{imageProcessFlow.Index} 取图完成后触发相机输出IO端口出错:{e.Message}", e);
            }
        }
        #endregion


        #region ====== Event & Handler ======
        //暂时停用该逻辑
        [Obsolete("弃用", true)]
        private static void OnCameraIoSignalTrigger(object sender, IOPortTriggerEventArgs portData)
        {
            if (!IsStarted || portData.EventType != IOPortEventType.RisingEdge)
            {
                return;
            }
            try
            {
                //note：若一个IO触发多个相机，相机触发时间戳可能出现误差，未解之谜
                if (!_cameraIo4ImageProcessFlow.TryGetValue(portData.Port, out var ccdIndex) || ccdIndex.Count == 0)
                {
                    LoggerHelper.Error($"相机IO触发失败，没有对应CCD配置，IO:{portData.Port}-{portData.Name}");
                    return;
                }

                foreach (var index in ccdIndex)
                {
                    ImageProcessFlowConfig imageProcess = ProjectManager.CurrentProject.GetImageProcessFlow(index);
                    if (imageProcess != null)
                    {
                        if (imageProcess.CameraConfigs[0].TriggerInfo.IsHardTrigger)
                        {
                            if ((imageProcess.Camera) is LocalFileCamera localFileCamera)
                            {
                                localFileCamera.HardTrigger();
                            }
                            LoggerHelper.Info($"相机IO:{portData.Port}-{portData.Name} 触发，CCD{index}，硬触发");
                        }
                        else
                        {
                            LoggerHelper.Info($"相机IO:{portData.Port}-{portData.Name} 触发，CCD{index}，开始转软触发拍照");
                            FetchImagesInternal(imageProcess);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"相机IO触发:IO:{portData.Port}-{portData.Name},事件执行出错", ex);
            }
        }
        #endregion

        #region ====== Camera Capture Event ======
        /// <summary>
        /// 图像捕获事件
        /// </summary>
        public static event EventHandler<FetchImageResultEventArgs> CaptureImageFinished;
        /// <summary>
        /// Raised with a null sender from Enqueue when CapturedImageConsumerMode is 0, on the
        /// thread that queued the image.
        /// </summary>
        private static void OnCaptureImageFinished(FetchImageResultEventArgs e)
        {
            CaptureImageFinished?.Invoke(null, e);
        }
        #endregion
    }
}
