using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Camera.Default;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.IOController;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Notification.Data;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib.Cameras;
using SysaLix.EVSLib.IOController;
using SysaLix.EVSLib.Output;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using SysaLix.AI.Yolo;

namespace SysaLix.EVSLib
{
    /// <summary>
    /// The detection orchestrator: starts and stops the workers and devices, takes each CCD's
    /// captured images, runs the part's flows on them and hands the results to the outputs and
    /// the screen; keeps the parts in process and the image folders.
    /// </summary>
    public static class MainDetectMgr
    {
        private static readonly Regex DateTimePart = new Regex(@"\{([^{}]+)\}");

        /// <summary>
        /// Parts in process, by sequence.
        /// </summary>
        private static readonly ConcurrentDictionary<long, ProjectDetection> _projectDetections = new ConcurrentDictionary<long, ProjectDetection>();

        /// <summary>
        /// The sequence the capture queues count on from. It is taken from the clock in
        /// milliseconds, so the sequences (and the image file names made of them) of one run do not
        /// repeat those of an earlier run.
        /// </summary>
        private static long _sequenceOrigin = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

        private static readonly List<Thread> _detectThreads = new List<Thread>();

        private static CancellationTokenSource _detectTokenSource;

        private static bool _processWorkersStarted;

        /// <summary>
        /// The parts detected (and the NG ones) since the counts were last reset.
        /// </summary>
        private static Statistics _statistics = new Statistics();

        /// <summary>
        /// Longest wait for the hard-trigger cameras to drain their buffers at start.
        /// </summary>
        private const int ClearingCachedImageTimeoutInMs = 3000;

        public static bool IsStarted { get; private set; }

        public static bool IsDetecting { get; private set; }

        /// <summary>
        /// Folder under the saved-image folder; each {format} part is the current time in that
        /// .NET date-time format, e.g. "{yyyy-MM-dd}" gives "2024-05-01".
        /// </summary>
        public static string ImageFilePathExpression { get; set; } = "{yyyy-MM-dd}";

        /// <summary>
        /// Appended below the OK/NG/raw image folder; empty for none.
        /// </summary>
        public static string AdditionalImageFolder { get; set; } = string.Empty;

        /// <summary>
        /// When set, images are saved here instead of under the saved-image folder.
        /// </summary>
        public static string CustomizedImageFolder { get; set; } = string.Empty;

        /// <summary>
        /// The last sequence before the first part of a CCD's capture queue. Every monitor port
        /// counts from the same origin, so the images of one part keep one sequence across CCDs.
        /// </summary>
        public static long GetInitSequence(int monitorPort)
        {
            return _sequenceOrigin;
        }

        public static string GetFilePathByExpression(string baseDir, string expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                return baseDir;
            }
            DateTime now = DateTime.Now;
            string relativePath = DateTimePart.Replace(expression, m => now.ToString(m.Groups[1].Value));
            return Path.Combine(baseDir, relativePath);
        }

        public static ProjectDetection GetProjectDetection(long sequence)
        {
            _projectDetections.TryGetValue(sequence, out ProjectDetection detection);
            return detection;
        }

        public static ImageProcessFlowDetection GetImageProcessFlowDetection(long sequence, int ccdIndex)
        {
            return GetProjectDetection(sequence)?.GetImageProcessFlowDetection(ccdIndex);
        }

        /// <summary>
        /// Idle AI detectors; null until LoadAIModel. A detector is taken by one tool at a time.
        /// </summary>
        private static ConcurrentBag<YoloDetector> _aiInstances;

        public static bool AIInstanceAvailable => _aiInstances != null;

        /// <summary>Loads the AI detector, again when reload is set.</summary>
        public static OperationResult LoadAIModel(bool reload)
        {
            if (reload || _aiInstances == null)
            {
                _aiInstances = new ConcurrentBag<YoloDetector> { new YoloDetector() };
            }
            return new OperationResult { Success = true };
        }

        /// <summary>An idle detector (a new one when all are taken); null before LoadAIModel.</summary>
        public static YoloDetector GetAIInstance()
        {
            var instances = _aiInstances;
            if (instances == null)
            {
                return null;
            }
            return instances.TryTake(out YoloDetector detector) ? detector : new YoloDetector();
        }

        public static void ReturnAIInstance(YoloDetector detector)
        {
            _aiInstances?.Add(detector);
        }

        /// <summary>
        /// Starts detection on the current project: the image-save queue and the outputs (once per
        /// process), the AI model when a flow holds an AI tool, the render worker, the IO monitor,
        /// the cameras, the serial and network outputs, the barcode scanner, then one detection
        /// thread a CCD. The cameras must have been set up
        /// (UiInteractionMgr.InitCameras) before.
        /// </summary>
        public static bool Start()
        {
            if (IsStarted)
            {
                return true;
            }
            if (!_processWorkersStarted)
            {
                ImageSaveQueue.Init(AppSetting.Instance.Thread4SavingImages);
                ImageSaveQueue.OnImageSaved += UploadSavedImage;
                OutputManager.Init();
                _processWorkersStarted = true;
            }
            if (AppSetting.Instance.ResetStatisticInfoBeforeStartingDetection)
            {
                _statistics = new Statistics();
            }
            // A new run counts on from now, not from the sequences of the run before.
            _sequenceOrigin = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            DetectionRuntimeUtility.Instance.Clear();
            if (ProjectManager.CurrentProject.ImageProcessFlowMap.Values.Any(x => x.AlgorithmTools.Values.Any(t => t is IAiBasedAlgorithmTool)))
            {
                LoadAIModel(false);
            }
            DetectRenderUiWorker.Instance.Start();
            if (!IOMonitorMgr.Start())
            {
                LoggerHelper.Warn("IO监听未启动：" + IOMonitorMgr.LastError);
            }
            IOMonitorMgr.IoSignalTrigger += OnIoSignalTrigger;
            if (!CameraCaptureImageMgr.Start())
            {
                Stop();
                return false;
            }
            CameraCaptureImageMgr.WaitForClearingCachedImage(ClearingCachedImageTimeoutInMs);
            ComMonitorMgr.Start();
            NetworkMonitorMgr.Start();
            BarCodeManager.Instance.Start();

            _detectTokenSource = new CancellationTokenSource();
            var token = _detectTokenSource.Token;
            foreach (var ccdIndex in ProjectManager.CurrentProject.ImageProcessFlowMap.Keys)
            {
                var thread = new Thread(() => DetectImages(ccdIndex, token)) { IsBackground = true, Name = $"CCD{ccdIndex}检测" };
                _detectThreads.Add(thread);
                thread.Start();
            }
            IsStarted = true;
            LoggerHelper.Info("检测已启动");
            return true;
        }

        /// <summary>
        /// Stops in the reverse order: detection threads, cameras, IO monitor, render worker,
        /// serial and network outputs, scanner; the parts in process are dropped.
        /// </summary>
        public static void Stop()
        {
            _detectTokenSource?.Cancel();
            foreach (var thread in _detectThreads)
            {
                thread.Join(1000);
            }
            _detectThreads.Clear();
            CameraCaptureImageMgr.Stop();
            IOMonitorMgr.IoSignalTrigger -= OnIoSignalTrigger;
            IOMonitorMgr.Stop();
            DetectRenderUiWorker.Instance.Stop();
            ComMonitorMgr.Stop();
            NetworkMonitorMgr.Stop();
            BarCodeManager.Instance.Stop();
            foreach (var sequence in _projectDetections.Keys)
            {
                if (_projectDetections.TryRemove(sequence, out ProjectDetection detection))
                {
                    detection.Dispose();
                }
            }
            IsDetecting = false;
            IsStarted = false;
            LoggerHelper.Info("检测已停止");
        }

        /// <summary>
        /// Triggers one capture of a CCD: a soft-trigger camera gets a capture command, a local file
        /// camera on hard trigger the signal on its line.
        /// </summary>
        public static bool Trigger(int ccdIndex, int port = -1)
        {
            var flow = ProjectManager.CurrentProject.GetImageProcessFlow(ccdIndex);
            if (flow?.CameraConfigs.FirstOrDefault()?.TriggerInfo?.IsHardTrigger == true)
            {
                return (flow.Camera as LocalFileCamera)?.HardTrigger() ?? false;
            }
            return CameraCaptureImageMgr.EnqueueCaptureCommand(new FetchCommandParam(ccdIndex, port));
        }

        /// <summary>
        /// A signal on a camera's input port triggers the CCDs on that port.
        /// </summary>
        private static void OnIoSignalTrigger(object sender, IOPortTriggerEventArgs e)
        {
            if (e.EventType != IOPortEventType.Signal && e.EventType != IOPortEventType.RisingEdge)
            {
                return;
            }
            if (CameraCaptureImageMgr.CameraIo4ImageProcessFlow.TryGetValue(e.Port, out List<int> ccdIndexes))
            {
                foreach (var ccdIndex in ccdIndexes)
                {
                    Trigger(ccdIndex, e.Port);
                }
            }
        }

        /// <summary>
        /// The detection thread of a CCD: takes its captured images in turn and detects each.
        /// </summary>
        private static void DetectImages(int ccdIndex, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    if (!CameraCaptureImageMgr.CapturedImageQueues.TryGetValue(ccdIndex, out CapturedImageQueue queue))
                    {
                        Thread.Sleep(100);
                        continue;
                    }
                    if (queue.Take(out ICapturedImage image, token, 500))
                    {
                        DetectImage(image, queue.Count);
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"CCD{ccdIndex} 检测出错:{ex.Message}", ex);
                }
            }
        }

        /// <summary>
        /// Runs the CCD's flow of the image's part on the image. Once the flow has all its images
        /// its results go out (tool and CCD events, render command); once every flow of the part is
        /// done, the part's (object event, counts, serial and network text).
        /// </summary>
        private static void DetectImage(ICapturedImage image, int images2Detect)
        {
            IsDetecting = true;
            var projectDetection = _projectDetections.GetOrAdd(image.Sequence, CreateProjectDetection);
            var flowDetection = projectDetection.GetImageProcessFlowDetection(image.CCDIndex);
            if (flowDetection == null)
            {
                LoggerHelper.Error($"{image.Sequence} CCD{image.CCDIndex} 没有对应的图像处理流程");
                image.Dispose();
                return;
            }
            flowDetection.SetImages(image);
            bool isNg = flowDetection.Run(image.CameraConfigIndex);
            if (!flowDetection.IsFinished && !flowDetection.IsCancelExcute)
            {
                return;
            }

            long sequence = projectDetection.Sequence;
            foreach (var algorithmTool in flowDetection.AlgorithmTools)
            {
                EventNotificationCenter.Publish(new AlgorithmToolEventNotificationData { EventType = AlgorithmToolEventNotificationType.AlgorithmToolOverallIsNgCalculated, Sequence = sequence, AlgorithmTool = algorithmTool });
            }
            EventNotificationCenter.Publish(new CCDDetectionEventNotificationData { EventType = CCDDetectionEventNotificationType.CCDDetected, Sequence = sequence, CcdIndex = flowDetection.CCDIndex });
            DetectRenderUiWorker.Instance.EnqueueRenderUiCommand(flowDetection.CCDIndex,
                new DetectRenderUiCommandParam(sequence, flowDetection.CCDIndex, image.CameraConfigIndex, flowDetection.IsNG || isNg, DetectRenderUiCommand.RefreshResult, images2Detect, images2Detect));

            if (!projectDetection.CanCheckComplete($"{sequence} CCD{flowDetection.CCDIndex}"))
            {
                return;
            }
            projectDetection.StopWatch();
            DetectionRuntimeUtility.Instance.Record(projectDetection);
            bool partIsNg = projectDetection.IsNG;
            Statistics statistics;
            lock (_projectDetections)
            {
                _statistics.Increment(partIsNg);
                statistics = new Statistics { Total = _statistics.Total, NgCount = _statistics.NgCount };
            }
            EventNotificationCenter.Publish(new ObjectDetectionEventNotificationData { EventType = ObjectDetectionEventNotificationType.ObjectDetected, Sequence = sequence });
            string resultText = partIsNg ? "NG" : "OK";
            ComMonitorMgr.EnqueueData(resultText);
            NetworkMonitorMgr.EnqueueData(resultText);
            DetectRenderUiWorker.Instance.EqueneRenderStatictsUiCommand(
                new DetectRenderUiCommandParam(sequence, flowDetection.CCDIndex, image.CameraConfigIndex, partIsNg, DetectRenderUiCommand.RefreshStatistics, images2Detect, images2Detect, statistics.Total, statistics.NgCount));
            LoggerHelper.Info($"{sequence} 物料检测完成，NG:{partIsNg}，耗时:{projectDetection.TimeElapsed}ms");
            RemoveFinishedProjectDetections();
        }

        /// <summary>
        /// A part: one flow detection a CCD, each with its own copies of the flow's tools, their
        /// dependencies linked across the part.
        /// </summary>
        private static ProjectDetection CreateProjectDetection(long sequence)
        {
            var projectDetection = new ProjectDetection(sequence) { YieldStatistics = _statistics };
            var flowDetections = new List<ImageProcessFlowDetection>();
            foreach (var flow in ProjectManager.CurrentProject.ImageProcessFlowMap.Values)
            {
                var flowDetection = new ImageProcessFlowDetection
                {
                    CCDIndex = flow.Index,
                    Sequence = sequence,
                    CcdConfigNumber = Math.Max(1, flow.CameraConfigs.Count),
                    AlgorithmTools = flow.CloneAlgorithmTools(),
                    ExecutionCondition = flow.ExecutionCondition,
                    ProjectDetection = projectDetection,
                };
                projectDetection.DetectionResult[flow.Index] = flowDetection;
                flowDetections.Add(flowDetection);
            }
            var allAlgorithmTools = flowDetections.SelectMany(x => x.AlgorithmTools).ToList();
            foreach (var flowDetection in flowDetections)
            {
                flowDetection.InitAlgorithmTools(allAlgorithmTools);
            }
            projectDetection.StartWatch();
            return projectDetection;
        }

        /// <summary>
        /// Drops the finished parts older than the cache time, so that the outputs and the screen
        /// can still read a part's results for a while after it is done.
        /// </summary>
        private static void RemoveFinishedProjectDetections()
        {
            DateTime expiry = DateTime.Now.AddSeconds(-AppSetting.Instance.FinishedProjectDetectionCacheTime);
            foreach (var item in _projectDetections.ToArray())
            {
                if (item.Value.IsPublishCompleteEvents && item.Value.DateTime4End < expiry && _projectDetections.TryRemove(item.Key, out ProjectDetection detection))
                {
                    detection.Dispose();
                }
            }
            IsDetecting = _projectDetections.Values.Any(x => !x.IsPublishCompleteEvents);
        }

        /// <summary>
        /// A saved image goes to the FTP server when the settings name one.
        /// </summary>
        private static void UploadSavedImage(object sender, string fileName)
        {
            FTPInfo ftpInfo = AppSetting.Instance.FTPSetting;
            if (ftpInfo == null || !ftpInfo.Valid)
            {
                return;
            }
            using (var bitmap = ImageUtility.LoadBitmapFromFile(fileName))
            {
                if (bitmap != null)
                {
                    FTPUtility.UploadBitmap(bitmap, fileName, Path.GetExtension(fileName).ToImageFormat(), ftpInfo);
                }
            }
        }
    }
}
