/*
 * Keeps a shared IO controller polled and turns level changes into events. Start loads the project
 * settings, gets the controller from a plugin factory, then starts threads that share the static
 * port lists, queues and state dictionaries. The monitor thread batch-reads each card group, XORs
 * the result against the last snapshot and queues change notifications. The command thread
 * publishes each notification and raises IoSignalTrigger for matching single ports and fully
 * satisfied port groups. Separate threads pulse queued output ports and an optional heartbeat
 * port, while turntable detection mode adds light timers, sorting and axis motion through the same
 * controller; Stop reverses all of this.
 */
using SysaLix.AppUtils;
using SysaLix.EVSLib.Settings;
using SysaLix.EVSCore.IOController;
using SysaLix.EVSCore.Peripheral;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib.ConcurrentCollection;
using SysaLix.EVSLib.Message;
using SysaLix.EVSLib.Notification;
using SysaLix.EVSLib.PlugIn;
using SysaLix.Log;
using SysaLix.PluginCore.Plugin;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace SysaLix.EVSLib.IOController
{
    /// <summary>
    /// 
    /// IO监听管理器， 监听控制IO轮询读取数据在循环中比较耗时(300-600us),特别是使用通讯方式读取，当不使用循环时，可以提高CPU性能
    /// </summary>
    public static class IOMonitorMgr
    {
        /// <summary>
        /// IO监听信号
        /// </summary>
        private static CancellationTokenSource _ioMonitorTokenSource;

        /// <summary>
        /// io 信号输出信号
        /// </summary>
        private static CancellationTokenSource _ioOutputTokenSource;

        /// <summary>
        /// IO 触发命令信号
        /// </summary>
        private static CancellationTokenSource _ioCommandTokenSource;

        /// <summary>
        /// Io 心跳信号
        /// </summary>
        private static CancellationTokenSource _ioPingTokenSource;

        /// <summary>
        /// io输出信号队列
        /// </summary>
        private static SemaphoreSlimQueueWorker<int> _ioOutputSignalQueue;

        /// <summary>
        /// io trigger command queue
        /// </summary>
        private static SemaphoreSlimQueueWorker<IoStateChangeNotificationData> _ioCommandQueue;

        /// <summary>
        /// ioping signal queue
        /// </summary>
        private static SemaphoreSlimQueueWorker _ioPingOutputSignalQueue;

        /// <summary>
        /// io controller for control async method
        /// </summary>
        private static IIOController _ioController = null;

        /// <summary>
        /// Foreground threads created by StartMonitorTask; nothing here joins them, Stop ends them
        /// only by cancelling their token sources and sleeping 100 ms.
        /// </summary>
        private static Thread _ioMonitorThread;
        private static Thread _ioOutputThread;
        private static Thread _ioCommandThread;
        private static Thread _ioPingOutSignalThread;


        /// <summary>
        /// 当前所有监听IO端口号
        /// </summary>
        private static List<IOPortSetting> _monitorPorts = new List<IOPortSetting>();
        /// <summary>
        /// Port groups, re-sorted by Priority in Start; a group fires only when all of its physical
        /// ports match their configured levels at once.
        /// </summary>
        private static List<IOPortGroupSetting> _monitorGroupPorts = new List<IOPortGroupSetting>();// 需要监听的组合IO

        /// <summary>
        /// All three settings are loaded only in Start; StopIOMotion still reads _projectSetting
        /// after Stop, and CheckIoController fails every IO path while _ioMotionControllerSetting
        /// is null.
        /// </summary>
        private static ProjectSetting _projectSetting;
        private static IOControlSetting _ioControllerSetting;
        private static IOMotionControllerSetting _ioMotionControllerSetting;

        /// <summary>
        /// IO 心跳监听配置
        /// </summary>
        public static IOPortSetting IoPingOutSetting = null;

        /// <summary>
        /// 心跳方式
        /// </summary>
        public static IoHeartBeatMode IoPingMode = IoHeartBeatMode.Unspe;

        /// <summary>
        /// IO监听列表
        /// </summary>
        public static List<IOPortSetting> MonitorPorts => _monitorPorts ?? new List<IOPortSetting>();

        /// <summary>
        /// IO触发状态记录, IO改变次数
        /// </summary>
        public static ConcurrentDictionary<string, int> IoTriggerState = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// IO组合触发状态记录
        /// </summary>
        public static ConcurrentDictionary<string, byte[]> IoGroupTriggerState = new ConcurrentDictionary<string, byte[]>();

        /// <summary>
        /// IO触发次数统计, 
        /// </summary>
        public static ConcurrentDictionary<string, long> IoTriggerCounter = new ConcurrentDictionary<string, long>();

        /// <summary>
        /// IO状态BitArray储存
        /// </summary>
        public static ConcurrentDictionary<string, BitArray> IoBitArrays = new ConcurrentDictionary<string, BitArray>();

        /// <summary>
        /// 是否监听所有IO口
        /// true: 监听配置的IO端口，修改IO控制卡通道配置 发送配置数据
        /// false: 不监听任何端口, 不修改IO控制卡通道配置
        /// </summary>
        public static bool IsMonitorAll { get; set; } = true;
        /// <summary>
        /// Set true only after every thread has started; Stop clears it first so
        /// EnqueueOutputIoSignal and EnqueuePingIoSignal refuse new work before their queues are
        /// disposed.
        /// </summary>
        public static bool IsStarted { get; private set; } = false;

        /// <summary>
        /// 最后一次发生的错误
        /// </summary>
        public static string LastError { get; set; }

        /// <summary>
        /// TryGetIOContorllerInstance can replace the instance behind this property at any time,
        /// including while the monitor threads are using it.
        /// </summary>
        public static IIOController IoController => _ioController;


        /// <summary>
        /// start io monitor task
        /// </summary>
        /// <param name="isEdit">是否是编辑模式</param>
        /// <returns>true: succeed; false: failed</returns>
        public static bool Start(bool isEdit = false)
        {
            // Repeated calls while running return true without reloading settings or starting
            // second threads.
            if (IsStarted) { return true; }

            // Requires ProjectManager.CurrentProject to be loaded; each Start reads fresh
            // settings, so a Stop then Start picks up configuration edits.
            _projectSetting = ProjectManager.CurrentProject.LoadSetting<ProjectSetting>(ProjectSettingType.SystemSetting);
            // 获取io控制器
            _ioControllerSetting = ProjectManager.CurrentProject.LoadSetting<IOControlSetting>(ProjectSettingType.IoSetting);
            _ioMotionControllerSetting = ProjectManager.CurrentProject.LoadSetting<IOMotionControllerSetting>(ProjectSettingType.IOMonitorSetting);

            // ioController
            _ioController = GetIOControllerInstance(_ioControllerSetting);
            // On failure no thread starts and IsStarted stays false, which also makes a later Stop
            // a no-op, although _ioController keeps the failed instance.
            if (_ioController == null || !_ioController.Initialized)
            {
                LastError = "未配置IO控制卡，启动IO监听失败";
                LoggerHelper.Warn(LastError);
                MessageCenter.Instance.Warn(LastError, MessageMode.ToolTip, ScreenLocationType.BottomRight);
                return false;
            }

            // Ascending Priority order matters because every FirstOrDefault lookup (ping port,
            // SignalOutput by number, light ports) picks the lowest Priority value, and
            // single-port events fire in this order.
            _monitorPorts = _ioControllerSetting.Ports.OrderBy(o => o.Priority).ToList();
            _monitorGroupPorts = _ioControllerSetting.GroupPorts.OrderBy(o => o.Priority).ToList();
            // An empty configuration only warns; Start still succeeds and the threads run with
            // nothing to trigger.
            if (_monitorPorts.Count == 0 && _monitorGroupPorts.Count == 0)
            {
                LastError = "未配置任何需要监听的IO端口号，程序功能可能出现异常";
                LoggerHelper.Warn(LastError);
                MessageCenter.Instance.Warn(LastError, MessageMode.ToolTip, ScreenLocationType.BottomRight);
            }

            // The heartbeat must be an output (Mode 1) port with the Ping event type; when none
            // exists no heartbeat thread or steady output is started.
            IoPingOutSetting = _monitorPorts.FirstOrDefault(x => x.EventType == IOPortEventType.Ping && x.Mode == 1);
            IoPingMode = _ioControllerSetting.HeartBeatMode;

            // In turntable mode this runs synchronously before polling starts and may move the
            // axes to clear the feed, so Start can take as long as that move command.
            StartIOMotion(isEdit);
            StartMonitorTask();

            IsStarted = true;
            return true;
        }

        /// <summary>
        /// Order matters: the heartbeat is switched off while the controller is still in use,
        /// threads are cancelled next, state is cleared, and motion is stopped last.
        /// </summary>
        public static void Stop()
        {
            if (!IsStarted) { return; }

            IsStarted = false;

            // Writes the ping port's ReverseLevel and waits 50 ms on success.
            TurnIoHeartBeat(false);
            DisposeMonitorTask();

            // Clearing the counters makes trigger counts restart at 1; clearing IoBitArrays makes
            // the first poll after a restart a fresh baseline that fires nothing.
            IoTriggerCounter.Clear();
            IoBitArrays.Clear();
            IoTriggerState.Clear();
            IoGroupTriggerState.Clear();

            StopIOMotion();
        }

        /// <summary>
        /// Token sources are checked for null because the ping source is only created in non-Unspe
        /// heartbeat modes; the 100 ms sleep gives threads waiting in Take with their 100 ms
        /// timeout time to see cancellation before queues are disposed.
        /// </summary>
        private static void DisposeMonitorTask()
        {
            _ioMonitorTokenSource?.Cancel();
            _ioOutputTokenSource?.Cancel();
            _ioCommandTokenSource?.Cancel();
            _ioPingTokenSource?.Cancel();
            Thread.Sleep(100);

            _ioOutputSignalQueue?.Dispose();
            _ioOutputSignalQueue = null;
            _ioCommandQueue?.Dispose();
            _ioCommandQueue = null;
            _ioPingOutputSignalQueue?.Dispose();
            _ioPingOutputSignalQueue = null;
        }

        /// <summary>
        /// Each token source is assigned before its thread starts because the thread bodies read
        /// the static field, not a captured copy.
        /// </summary>
        private static void StartMonitorTask()
        {
            // monitor ioSignal
            _ioMonitorTokenSource = new CancellationTokenSource();
            _ioMonitorThread = new Thread(MonitorIoProcess);
            _ioMonitorThread.Start();

            // output signal
            _ioOutputTokenSource = new CancellationTokenSource();
            _ioOutputSignalQueue = new SemaphoreSlimQueueWorker<int>();
            _ioOutputThread = new Thread(OutputIoSignalProcess);
            _ioOutputThread.Start();

            // io command
            _ioCommandTokenSource = new CancellationTokenSource();
            _ioCommandQueue = new SemaphoreSlimQueueWorker<IoStateChangeNotificationData>();
            _ioCommandThread = new Thread(IoCommandProcess);
            _ioCommandThread.Start();

            // Unspe mode drives the ping output to a steady active level with one write; every
            // other mode hands the port to IoPingSignalProcess for pulsing.
            if (IoPingOutSetting != null)
            {
                // ping out signal
                if (IoPingMode == IoHeartBeatMode.Unspe)
                {
                    TurnIoHeartBeat();
                }
                else
                {
                    _ioPingTokenSource = new CancellationTokenSource();
                    _ioPingOutSignalThread = new Thread(IoPingSignalProcess);
                    _ioPingOutSignalThread.Start();
                }
            }
        }

        /// <summary>
        /// IO 端口及端口组合监听线程
        /// 一次循环读取全部监听端口, 对比改变后将IO通道IO枚举点发送到IO控制命令队列
        /// </summary>
        private static void MonitorIoProcess()
        {
            // The whole thread body is one try, so any exception from a read, a BitArray operation
            // or an enqueue ends polling for good until the next Start.
            try
            {
                // 监听的IO类型
                var monitorPortIoTypes = _monitorPorts.Select(x => x.Mode).Distinct();
                var monitorGroupIoTypes = _monitorGroupPorts.Select(x => x.Mode).Distinct();
                var monitorIoTypes = monitorPortIoTypes.Union(monitorGroupIoTypes);

                // 需要监听的IO分类组, 如: input_ex,input,output...
                var monitorGroup = _ioControllerSetting.IOGroups
                    .Where(x => monitorIoTypes.Contains(x.Type))
                    .GroupBy(x => new {
                        x.Type,
                        ExtendNumber = x.ExtendCardNo
                    })
                    .ToList();

                // channels is built only for the start log line; the polling loop below reads
                // monitorGroup directly.
                Dictionary<string, List<int>> channels = new Dictionary<string, List<int>>();
                foreach (var group in monitorGroup)
                {
                    var channelType = group.Key.Type; // input or output
                    var channelExtendNumber = group.Key.ExtendNumber;
                    // Any non-zero type is named output; for example type 0 on the base card gives
                    // "input" and type 1 on extension card 2 gives "output_ex2".
                    var channelKey = $"{(channelType == 0 ? "input" : "output")}{(channelExtendNumber > 0 ? $"_ex{channelExtendNumber}" : "")}";

                    // Ports whose MonitorMode is Unknown are left out, both here and in
                    // IoCommandProcess.
                    var channelIos = _monitorPorts
                        .Where(x => x.MonitorMode != IOMonitorMode.Unknown && x.Mode == channelType && x.ExtendCardNo == channelExtendNumber)
                        .Select(x => (int)x.Port)
                        .Distinct();
                    var channelGs = _monitorGroupPorts
                        .Where(x => x.MonitorMode != IOMonitorMode.Unknown && x.Mode == channelType && x.ExtendCardNo == channelExtendNumber)
                        .SelectMany(x => x.IoPorts.Select(o => (int)o.Port))
                        .Distinct();

                    // Single ports and group members are merged and sorted only to make the log
                    // readable.
                    var channelPorts = channelIos.Union(channelGs).OrderBy(o => o).ToList();
                    channels[channelKey] = channelPorts;
                }

                LoggerHelper.Info("IO监听线程开始,监听IO类型:" + string.Join("|", monitorIoTypes.ToArray())
                    + ",监听IO:"
                    + string.Join("|", channels.Values.SelectMany(x => x).ToArray())
                    + " ");
                // One pass reads every monitored card group, then hands all changed channels to
                // the command queue together.
                while (!_ioMonitorTokenSource.IsCancellationRequested)
                {

                    var startTime = DateTime.Now;
                    var stateTriggerData = new List<IoStateChangeNotificationData>();
                    foreach (var group in monitorGroup)
                    {
                        var channelType = group.Key.Type; // input or output
                        var channelExtendNumber = group.Key.ExtendNumber;
                        var channelKey = $"{(channelType == 0 ? "input" : "output")}{(channelExtendNumber > 0 ? $"_ex{channelExtendNumber}" : "")}";

                        // 批量读取IO状态
                        var currentByteArray = group.OrderBy(o => o.GroupNumber).SelectMany(ReadBatch).ToArray();

                        // Each ReadBatch returns four bytes, so two card groups give a 64-bit
                        // array; BitArray bit i is bit i%8 of byte i/8, so on a little-endian
                        // machine group value 0x5 sets bits 0 and 2, and Port numbers are indexes
                        // into this concatenated array.
                        var currentIoBitArray = new BitArray(currentByteArray);
                        // GetOrAdd seeds an unseen key with a copy of the current bits, so the
                        // first XOR is all false and the first pass fires nothing; Xor changes the
                        // stored array in place, which is harmless because it is replaced on the
                        // next line.
                        var ioBitArrayN = IoBitArrays.GetOrAdd(channelKey, key => new BitArray(currentIoBitArray)).Xor(currentIoBitArray); // get changed io channels
                        IoBitArrays[channelKey] = currentIoBitArray;

                        // Only the first count bits are compared; for example two groups with 16
                        // channels each read as 64 bits give count 32, while channel totals above
                        // the bit length are clamped to it.
                        var channelNumber = group.Sum(x => (int)x.Channels);// 当前IO组合的通道数
                        var count = channelNumber > ioBitArrayN.Count ? ioBitArrayN.Count : channelNumber;
                        List<IoPortItem> changedIoPortItems = new List<IoPortItem>();// 变化的IO通道
                        // 对比IO状态，只有改变的IO通道才触发事件
                        for (int i = 0; i < count; i++)
                        {
                            if (!ioBitArrayN[i]) { continue; }
                           
                            // Level is 1 for a set bit and 0 for a clear one, which
                            // IoCommandProcess compares with the port's monitor mode.
                            var currentVal = Convert.ToInt32(currentIoBitArray[i]);
                            changedIoPortItems.Add(new IoPortItem
                            {
                                Port = (ushort)i,
                                Mode = group.Key.Type,
                                ExtendCardNo = group.Key.ExtendNumber,
                                Level = currentVal,
                            });
                        }

                        // 将改变的IO通道组成一个事件推送到队列中等待处理
                        if (changedIoPortItems.Any()) {
                            // The whole channel snapshot is copied into a separate bool[] so group
                            // evaluation on the command thread sees the exact levels of this pass.
                            var ioStates = new bool[currentIoBitArray.Count];
                            currentIoBitArray.CopyTo(ioStates, 0);
                            var notificationData = new IoStateChangeNotificationData {
                                IoMode = channelType,
                                ExtendCardNo = channelExtendNumber,
                                IoBitArray = ioStates,// 复制拷贝一份 currentIoBitArray,
                                PortItems = changedIoPortItems,
                            };
                            stateTriggerData.Add(notificationData);

                        }
                    }


                    // Enqueuing happens after all groups are read so one pass's notifications
                    // enter the queue back to back.
                    foreach(var triggerData in stateTriggerData)
                    {
                        if (!triggerData.HaveChanged) { continue; }

                        _ioCommandQueue.Add(triggerData);
                    }

                    // Waits up to 1 ms between passes but returns at once when cancellation is
                    // requested.
                    SpinWait.SpinUntil(() => _ioMonitorTokenSource.IsCancellationRequested, 1);
                    var duration = (DateTime.Now - startTime).TotalMilliseconds;
                    // A pass slower than 30 ms is logged as a warning; the time includes the 1 ms
                    // wait.
                    if (duration > 30)
                    {
                        LoggerHelper.Warn($"IO端口循环监听一次,耗时:{duration}ms");
                    }
                }

                LoggerHelper.Info("IO监听线程结束");
            }
            catch (OperationCanceledException exOperation)
            {
                LoggerHelper.Error($"IO监听线程出错,线程已取消:{exOperation}");
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"IO监听线程出错:{ex}");
            }
        }

        /// <summary>
        /// IO输出线程
        /// </summary>
        private static void OutputIoSignalProcess()
        {
            // Runs queued output pulses one at a time, so each queued port waits for the previous
            // pulse, Duration included, to finish.
            try
            {
                LoggerHelper.Info($"IO输出线程开始,Running on CPU #{NativeMethod.NtGetCurrentProcessorNumber()}");
                while (!_ioOutputTokenSource.IsCancellationRequested)
                {
                    var startTime = Environment.TickCount;
                    bool outputResult = false;

                    // Stays null when Take times out, so the debug line is written only for a port
                    // that was actually pulsed.
                    int? port1 = null;

                    // 100ms 超时, 防止出现停止后还在等待事件
                    if (_ioOutputSignalQueue.Take(out var port, _ioOutputTokenSource.Token, 100))
                    {
                        port1 = port;
                        // SignalOutput by number looks up the output port, holds it active for its
                        // Duration and returns the result of the final write.
                        outputResult = SignalOutput(port);
                    }

                    // debug log
                    if (port1 != null)
                    {
                        LoggerHelper.Debug($"输出IO:{port1}, Finished:{outputResult}, {Environment.TickCount - startTime}ms");
                    }
                }

                LoggerHelper.Info("IO输出线程结束");
            }
            catch (OperationCanceledException exOperation)
            {
                LoggerHelper.Error($"IO输出线程出错，线程已取消：{exOperation}");
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"IO输出线程出错：{ex}");
            }
        }

        /// <summary>
        /// ping ipoutput process
        /// </summary>
        private static void IoPingSignalProcess()
        {
            try
            {
                // Captured locally so the loop keeps watching the source it started with, not
                // whatever a later Start assigns to the field.
                var pingTokenSource = _ioPingTokenSource;
                if (IoPingOutSetting == null) { return; }

                // Disposes a queue left over from a previous run before a new one may be created.
                _ioPingOutputSignalQueue?.Dispose();
                // Auto mode needs a monitored input ping port to answer; with one, pulses are
                // requested through EnqueuePingIoSignal, without one the shared IoPingMode is
                // changed to Loop for good.
                if (IoPingMode == IoHeartBeatMode.Auto)
                {
                    var intputPort = _monitorPorts.FirstOrDefault(x => x.EventType == IOPortEventType.Ping && x.Mode == 0 && x.MonitorMode != IOMonitorMode.Unknown);
                    if (intputPort != null)
                    {
                        _ioPingOutputSignalQueue = new SemaphoreSlimQueueWorker();
                    }
                    else
                    {
                        IoPingMode = IoHeartBeatMode.Loop;
                    }
                }

                // Read once; the mode is fixed for the life of this thread.
                var isTurnOnLoop = IoPingMode == IoHeartBeatMode.Loop;
                LoggerHelper.Info($"IO心跳信号输出线程开始, IO：{IoPingOutSetting.Port},模式:{IoPingMode.ToString()} Running on CPU #{NativeMethod.NtGetCurrentProcessorNumber()}");

                while (!pingTokenSource.IsCancellationRequested)
                {
                    if (pingTokenSource.Token.IsCancellationRequested) { return; }

                    var startTime = Environment.TickCount;
                    // In Loop mode the port is pulsed continuously, for example Duration 200 gives
                    // about 200 ms active then 200 ms idle; otherwise each queued request produces
                    // one pulse and Take waits at most Duration ms.
                    if (isTurnOnLoop || _ioPingOutputSignalQueue.Take(out var item, pingTokenSource.Token, IoPingOutSetting.Duration))
                    {
                        var result = SignalOutput(IoPingOutSetting);
                        if (isTurnOnLoop)
                        {
                            Thread.Sleep(IoPingOutSetting.Duration);
                        }

                        if (!isTurnOnLoop)
                        {
                            LoggerHelper.Debug($"IO心跳信号输出:{IoPingOutSetting.Port},Finished:{result},{Environment.TickCount - startTime}ms");
                        }
                    }
                }
                LoggerHelper.Info("IO心跳信号输出线程结束");
            }
            catch (OperationCanceledException ex)
            {
                LoggerHelper.Error($"IO心跳信号输出线程出错,线程已取消:{ex}");
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"IO心跳信号输出线程出错:{ex}");
            }
        }

        /// <summary>
        /// execute command for ioEvent trigger
        /// </summary>
        private static void IoCommandProcess()
        {
            // The inner try keeps the thread alive when one notification or an event handler
            // throws; the outer try only ends the thread on a failure outside it.
            try
            {
                LoggerHelper.Info($"IO触发命令执行线程开始,Running on CPU #{NativeMethod.NtGetCurrentProcessorNumber()}");
                while (!_ioCommandTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        // The 100 ms timeout bounds how long cancellation can go unnoticed when
                        // the queue is empty.
                        if (_ioCommandQueue.Take(out var stateData, _ioCommandTokenSource.Token,100)) {
                            if (stateData == null || !stateData.HaveChanged) { continue; }

                            var startTime = Environment.TickCount;
                            // The whole notification is published before any per-port or group
                            // event is raised.
                            OnIoStateTrigger(stateData);

                            // 监听的IO分类组, 如: input_ex,input,output...
                            var monitorIo = _monitorPorts.Where(x => x.Mode == stateData.IoMode && x.MonitorMode != IOMonitorMode.Unknown);
                            // Every changed bit is matched against the monitored single ports with
                            // the same mode, port number and card; a bit with no configured port
                            // is only logged.
                            foreach (var item in stateData.PortItems)
                            {
                                var listenIos = monitorIo.Where(x => x.Port == item.Port && x.ExtendCardNo == item.ExtendCardNo);
                                LoggerHelper.Debug($"IO口电平改变：{item},是否监听:{listenIos.Any()}，当前时间: {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}");
                                foreach (var ioPort in listenIos)
                                {
                                    var level = item.Level;
                                    // OnEdge fires on both transitions, OnLowLevel only when the
                                    // new level is 0 and OnHighLevel only when it is 1; a rising
                                    // edge on an OnHighLevel port fires, the following falling
                                    // edge does not.
                                    if (ioPort.MonitorMode == IOMonitorMode.OnEdge
                                        || (ioPort.MonitorMode == IOMonitorMode.OnLowLevel && level == 0)
                                        || (ioPort.MonitorMode == IOMonitorMode.OnHighLevel && level == 1))
                                    {
                                        // trigger event
                                        var portKey = $"{ioPort.Mode}-{ioPort.Port}-{ioPort.ExtendCardNo}";
                                        // Key is mode-port-card, for example "0-3-0";
                                        // read-then-write is not atomic, but in this file only
                                        // this thread increments the counter, so the first trigger
                                        // gets count 1.
                                        var triggerCount = IoTriggerCounter.GetOrAdd(portKey, 0) + 1;
                                        IoTriggerCounter[portKey] = triggerCount;

                                        // Level carries the configured active level, TriggerLevel
                                        // the level just read.
                                        OnIoSignalTrigger(new IOPortTriggerEventArgs
                                        {
                                            Port = ioPort.Port,
                                            Name = ioPort.Name,
                                            EventType = ioPort.EventType,
                                            Level = ioPort.Level,
                                            TriggerLevel = level,
                                            Count = triggerCount,
                                        });

                                        LoggerHelper.Debug($"单一IO口监听事件触发成功：{ioPort.Port}({ioPort.Name}), 电平:{level},次数:{triggerCount}");
                                    }
                                }
                            }

                            // 判断组合IO是否触发, 组合IO信号需全部满足才能触发
                            var monitiorIoGroup = _monitorGroupPorts.Where(x => x.Mode == stateData.IoMode && x.ExtendCardNo == stateData.ExtendCardNo);
                            // Snapshot length in bits, 32 per card group read.
                            var currentByteArraySize = stateData.IoBitArray.Length;// 当前IO口数量
                            foreach (var ioGroup in monitiorIoGroup)
                            {
                                // A group with no physical ports is skipped on every notification,
                                // logging the error each time.
                                if (ioGroup.IoPorts == null || ioGroup.IoPorts.Count == 0)
                                {
                                    LoggerHelper.Error($"组合IO监听出错:{ioGroup.Port}-{ioGroup.Name},未配置物理IO");
                                    continue;
                                }

                                bool noChange = true;
                                // The group key includes the name, so group counters and states
                                // are stored apart from single-port keys built as mode-port-card.
                                var portKey = $"{ioGroup.Name}-{ioGroup.Mode}-{ioGroup.Port}-{ioGroup.ExtendCardNo}";
                                // The state array starts all high, and GetOrAdd stores a copy of
                                // it as the first baseline, so a group whose ports are all high at
                                // its first evaluation counts as unchanged.
                                var now = Enumerable.Repeat((byte)1, ioGroup.IoPorts.Count).ToArray();// 全部以高电平开始
                                var oldIoState = IoGroupTriggerState.GetOrAdd(portKey, now.ToArray());// last triggered io group states
                                var conditionSatisfied = new bool[ioGroup.IoPorts.Count]; // 物理IO状态集合
                                for (int i = 0; i < ioGroup.IoPorts.Count; i++)
                                {
                                    var ioPort = ioGroup.IoPorts[i];
                                    // An out-of-range port stops the scan and suppresses
                                    // triggering; the remaining entries of now keep their initial
                                    // 1.
                                    if (ioPort.Port >= currentByteArraySize)
                                    {
                                        LoggerHelper.Error($"组合IO监听出错:{ioGroup.Port}-{ioGroup.Name},配置的物理IO:{ioPort.Port}异常，没有此物理端口");
                                        noChange = false;
                                        break;
                                    }

                                    var level = stateData.IoBitArray[ioPort.Port] == true ? 1 : 0;
                                    // record current physiscal ioPort status
                                    now[i] = (byte)level;
                                    // Each physical port must equal its own configured Level for
                                    // the group condition to hold.
                                    conditionSatisfied[i] = level == ioPort.Level;
                                }

                                // 判断IO变化状态
                                var isEqual = oldIoState.SequenceEqual(now);
                                // State is saved whether or not the group fires, so a group fires
                                // once per entry into the satisfied state: with required levels
                                // [1,0], a change from [1,1] to [1,0] fires, and a later
                                // notification still showing [1,0] is equal and does not.
                                IoGroupTriggerState[portKey] = now;
                                // 判断监听IO是否触发
                                // 有 物理点不符合状态
                                if (!noChange || isEqual || conditionSatisfied.Contains(false))
                                {
                                    // Only a real change is logged; unchanged evaluations stay
                                    // silent.
                                    if (!isEqual)
                                    {
                                        LoggerHelper.Debug($"组合IO监听电平改变(部分IO触发)：{ioGroup.Port}({ioGroup.Name}),监听IO:{string.Join("| ", ioGroup.IoPorts.Select(x => x.Port).ToArray())}, 电平状态:{string.Join("| ", now)}");
                                    }
                                    continue;
                                }

                                // Group counters share IoTriggerCounter with single ports under
                                // the group key.
                                var triggerCount = IoTriggerCounter.GetOrAdd(portKey, 0) + 1;
                                IoTriggerCounter[portKey] = triggerCount;

                                // Group events leave Level and TriggerLevel unset because several
                                // physical levels are involved.
                                OnIoSignalTrigger(new IOPortTriggerEventArgs
                                {
                                    Port = ioGroup.Port,
                                    Name = ioGroup.Name,
                                    EventType = ioGroup.EventType,
                                    Count = triggerCount,
                                });

                                LoggerHelper.Debug($"组合IO监听事件触发成功：{ioGroup.Port}({ioGroup.Name}), 次数:{triggerCount}");
                            }

                            var duration = Environment.TickCount - startTime;
                            // Only a loop turn over 10 ms is logged, and at debug level.
                            if (duration > 10)
                            {
                                LoggerHelper.Debug($"IO触发命令执行线程循环一次 耗时:{duration}ms");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the message goes into the text; the exception object is passed
                        // separately.
                        LoggerHelper.Error($"IO触发命令执行线程消耗命令出错:{ex.Message}", ex);
                    }
                }
                LoggerHelper.Info("IO触发命令执行线程结束");
            }
            catch (OperationCanceledException exOperation)
            {
                LoggerHelper.Error($"IO触发命令执行线程出错,线程已取消:{exOperation}");
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"IO触发命令执行线程出错:{ex}");
            }
        }

        /// <summary>
        /// 已废弃
        /// 监听单个IO状态, 轮询发送数据，效率不高
        /// </summary>
        [Obsolete("使用 MonitorIoProcess 替换", true)]
        private static void MonitorIoProcessForeach()
        {
        }

        #region IO状态及输出控制

        /// <summary>
        /// 打开或关闭IO心跳监听
        /// </summary>
        /// <param name="turnOn"></param>
        public static bool TurnIoHeartBeat(bool turnOn = true)
        {

            // Returns false without writing when no ping output port was found at Start.
            if (IoPingOutSetting == null) { return false; }
            // turnOn writes the port's Level, otherwise its ReverseLevel.
            var result = Write(IoPingOutSetting, turnOn);
            LoggerHelper.Info($"{(turnOn ? "开启" : "关闭")}心跳监听IO:{IoPingOutSetting.Port},状态:{result}");
            // The 50 ms wait after a successful switch-off comes before Stop goes on to cancel
            // threads and clear state.
            if (result && !turnOn) { 
                Thread.Sleep(50);
            }
            return result;
        }

        /// <summary>
        /// 根据目标IO口号获取IO名称
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public static string GetMonitorIoName(int port)
        {
            // Only Signal-type ports are searched, by number alone, ignoring mode and card, first
            // by Priority; group entries are tried next, and null is returned when neither
            // matches.
            var name = _monitorPorts.FirstOrDefault(x => x.Port == port && x.EventType == IOPortEventType.Signal)?.Name;
            if (string.IsNullOrWhiteSpace(name))
            {
                name = _monitorGroupPorts.FirstOrDefault(x => x.Port == port && x.EventType == IOPortEventType.Signal)?.Name;
            }
            return name;
        }

        /// <summary>
        /// 根据设置的IO名称获取IO口号
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ushort[] GetMinitorIoByName(string name)
        {
            // Returns the numbers of every Signal-type port with this exact name, or an empty
            // array, never null.
            var ioPorts = _monitorPorts.Where(x => x.Name == name && x.EventType == IOPortEventType.Signal);
            if (ioPorts.Any())
            {
                return ioPorts.Select(x => x.Port).ToArray();
            }

            return new ushort[0];
        }


        /// <summary>
        /// 信号输出、进队列
        /// </summary>
        /// <param name="port"></param>
        public static bool EnqueueOutputIoSignal(int port)
        {
            // Returns false before Start, after Stop, or during the part of Stop before the queue
            // is disposed, because IsStarted is cleared first.
            if (!IsStarted || _ioOutputSignalQueue == null) { return false; }

            return _ioOutputSignalQueue.Add(port);
        }

        /// <summary>
        /// 输出心跳信号
        /// </summary>
        /// <returns></returns>
        public static bool EnqueuePingIoSignal()
        {
            // The ping queue exists only in Auto mode with a monitored input ping port, so every
            // other mode returns false here.
            if (!IsStarted || _ioPingOutputSignalQueue == null) { return false; }

            return _ioPingOutputSignalQueue.Add(1);
        }


        /// <summary>
        /// 信号输出
        /// </summary>
        /// <param name="port">端口号</param>
        public static bool SignalOutput(int port)
        {
            // Only output (Mode 1) ports are matched, by number alone, so a port on an extension
            // card with the same number is picked by Priority order.
            var outputPort = _monitorPorts?.FirstOrDefault(x => x.Port == port && x.Mode == 1); // output

            if (outputPort != null)
            {
                return SignalOutput(outputPort);
            }
            else
            {
                LoggerHelper.Error($"IO口号:{port}未配置，输出失败!");
                return false;
            }
        }


        /// <summary>
        /// 信号输出异步方法
        /// </summary>
        /// <param name="outputPort"></param>
        public static Task<bool> SignalOutputAsync(IOPortSetting outputPort)
        {
            // Runs the blocking pulse on the thread pool so the caller is not held for the port's
            // Duration.
            return Task.Run(() =>
            {
                return SignalOutput(outputPort);
            });
        }

        /// <summary>
        /// 信号输出线程阻塞
        /// </summary>
        /// <param name="outputPort"></param>
        public static bool SignalOutput(IOPortSetting outputPort)
        {
            // Besides the controller, this check also requires the motion controller settings to
            // be loaded.
            if (!CheckIoController($"IO口:{outputPort?.Port}-{outputPort?.Name}输出信号失败"))
            {
                return false;
            }

            // change output state
            Write(outputPort, true);
            // The result of the first write is ignored; the port is held for Duration ms and only
            // the switch-off write's result is returned, so Duration 100 blocks the caller for at
            // least 100 ms.
            Thread.Sleep(outputPort.Duration);
            return Write(outputPort, false);
        }

        /// <summary>
        /// write io
        /// </summary>
        /// <param name="portData"></param>
        /// <param name="turnOn"></param>
        public static bool Write(IOPortSetting portData, bool turnOn)
        {
            // Mode 0 is an input; inputs can only be written on a LocalVisualIOController, any
            // other controller refuses them.
            if (portData.Mode == 0)
            {
                if (_ioController is LocalVisualIOController)
                {
                    return WriteInput(portData, turnOn);
                }
                // input only for local io controller
                LoggerHelper.Error($"IO卡不支持写入输入端口,{portData.Port}-{portData.Name}!");
                return false;
            }
            else
            {
                if (portData.ExtendCardNo > 0)
                {
                    // Extension cards use WriteEx with the card number; controllers report success
                    // as 0.
                    return _ioController.WriteEx(portData.Port, portData.ExtendCardNo, turnOn ? portData.Level : portData.ReverseLevel) == 0;
                }
                else
                {
                    return _ioController.Write(portData.Port, turnOn ? portData.Level : portData.ReverseLevel) == 0;
                }
            }
        }

        /// <summary>
        /// write input
        /// </summary>
        /// <param name="portData"></param>
        /// <param name="turnOn"></param>
        /// <returns></returns>
        public static bool WriteInput(IOPortSetting portData, bool turnOn)
        {
            // Any other controller type returns false without logging.
            if (_ioController is LocalVisualIOController localVisualIoController)
            {
                return localVisualIoController.WriteInput(portData.Port, turnOn ? portData.Level : portData.ReverseLevel) == 0;
            }

            return false;
        }

        /// <summary>
        /// read io
        /// </summary>
        /// <param name="portData"></param>
        public static int Read(IOPortSetting portData)
        {
            // A failed controller check returns 0, the same value as a low level.
            var val = 0;
            if (!CheckIoController($"IO口:{portData.Port}-{portData.Name}读取信号失败"))
            {
                return val;
            }

            // Mode 0 reads the input side, any other mode the output side, each with an
            // extension-card variant.
            if (portData.Mode == 0)
            {
                val = portData.ExtendCardNo > 0 ? _ioController.ReadInputEx(portData.Port, portData.ExtendCardNo) : _ioController.ReadInput(portData.Port);
            }
            else
            {
                val = portData.ExtendCardNo > 0 ? _ioController.ReadOutputEx(portData.Port, portData.ExtendCardNo) : _ioController.ReadOutput(portData.Port);
            }

            return val;
        }

        /// <summary>
        /// batch read
        /// </summary>
        /// <param name="portData"></param>
        /// <returns></returns>
        public static byte[] ReadBatch(IOCardGroup portData)
        {
            // The uint result becomes four bytes, so a failed check still yields four zero bytes
            // and keeps the polled bit array the same length.
            var val = 0u;
            if (!CheckIoController($"IO组:{portData.GroupNumber} 批量读取失败"))
            {
                return BitConverter.GetBytes(val);
            }

            if (portData.Type == 0)
            {
                val = portData.ExtendCardNo > 0 ? _ioController.ReadInputBatchEx(portData.GroupNumber, portData.ExtendCardNo) : _ioController.ReadInputBatch(portData.GroupNumber);
            }
            else
            {
                val = portData.ExtendCardNo > 0 ? _ioController.ReadOutputBatchEx(portData.GroupNumber, portData.ExtendCardNo) : _ioController.ReadOutputBatch(portData.GroupNumber);
            }

            // convert to byteArray
            return BitConverter.GetBytes(val);
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// event handler for onIoSignalTrigger
        /// </summary>
        public static event EventHandler<IOPortTriggerEventArgs> IoSignalTrigger;
        /// <summary>
        /// Sender is null because the class is static; handlers run on the command thread, so a
        /// slow handler delays every later notification.
        /// </summary>
        private static void OnIoSignalTrigger(IOPortTriggerEventArgs e)
        {
            IoSignalTrigger?.Invoke(null, e);
        }

        /// <summary>
        /// publish
        /// </summary>
        /// <param name="notificationData"></param>
        private static void OnIoStateTrigger(IoStateChangeNotificationData notificationData)
        {
            // Publishes the raw change notification through the core notification center before
            // port events are evaluated.
            if (notificationData == null) { return; }
            SysaLix.EVSCore.Notification.EventNotificationCenter.Publish(notificationData);
        }

        /// <summary>
        /// Both the controller state and the loaded motion settings are required; on failure
        /// LastError is set to the reason plus the caller's message.
        /// </summary>
        private static bool CheckIoController(string errorMessage = null)
        {
            if (_ioController == null || !_ioController.Initialized)
            {
                LastError = "未配置IO控制卡或初始化失败(" + _ioController?.LastError + ")! " + errorMessage;
                LoggerHelper.Warn(LastError);
                return false;
            }

            if (_ioMotionControllerSetting == null)
            {
                LastError = "运动控制参数未配置! " + errorMessage;
                LoggerHelper.Warn(LastError);
                return false;
            }

            return true;
        }

        #endregion

        #region UserStation单片机控制

        #region 单片机IO

        /// <summary>
        /// 单片机 三色灯控制, 执行 蜂鸣的Ex3方法，传入红绿色三个参数
        /// </summary>
        public struct ThreeColorState
        {
            /// <summary>
            /// 控制三色灯
            /// </summary>
            public ThreeColorEnum Name;
            /// <summary>
            /// 开启 或关闭
            /// </summary>
            public bool TurnOn;
            /// <summary>
            /// 是否永久开启
            /// </summary>
            public bool Infinite;

            /// <summary>
            /// Infinite defaults to false, meaning a steady on or off write instead of blinking.
            /// </summary>
            public ThreeColorState(ThreeColorEnum name, bool turnOn, bool infinite = false)
            {
                Name = name;
                TurnOn = turnOn;
                Infinite = infinite;
            }
        }

        /// <summary>
        /// Yellow and Buzzer are the only members given blink timers in InitThreeColorLightTimer.
        /// </summary>
        public enum ThreeColorEnum { Red, Yellow, Green, Buzzer }

        /// <summary>
        /// 三色灯频率控制timer
        /// </summary>
        private static Dictionary<ThreeColorEnum, System.Timers.Timer> _threeColorControlTimers;

        /// <summary>
        /// Replaces any earlier timers; both are created disabled with a 1200 ms interval that
        /// TurnThreeColorLight resets before starting them.
        /// </summary>
        private static void InitThreeColorLightTimer()
        {
            ClearThreeColorLightTimer();

            _threeColorControlTimers = new Dictionary<ThreeColorEnum, System.Timers.Timer>();

            var yellowTimer = new System.Timers.Timer(1200);
            yellowTimer.AutoReset = true;
            yellowTimer.Enabled = false;
            yellowTimer.Elapsed += (sender, e) =>
            {
                ThreeColorLightTurnTimerCallBack(ThreeColorEnum.Yellow);
            };

            _threeColorControlTimers.Add(ThreeColorEnum.Yellow, yellowTimer);

            var buzzerTimer = new System.Timers.Timer(1200);
            buzzerTimer.AutoReset = true;
            buzzerTimer.Enabled = false;
            buzzerTimer.Elapsed += (sender, e) =>
            {
                ThreeColorLightTurnTimerCallBack(ThreeColorEnum.Buzzer);
            };

            _threeColorControlTimers.Add(ThreeColorEnum.Buzzer, buzzerTimer);
        }

        /// <summary>
        /// Disposes every timer but keeps the empty dictionary, so later ContainsKey checks find
        /// nothing instead of failing.
        /// </summary>
        private static void ClearThreeColorLightTimer()
        {
            if (_threeColorControlTimers == null) { return; }
            foreach (var timer in _threeColorControlTimers.Values)
            {
                timer.Dispose();
            }

            _threeColorControlTimers.Clear();
        }

        /// <summary>
        /// 三色灯timer 事件处理方法
        /// </summary>
        /// <param name="data"></param>
        private static void ThreeColorLightTurnTimerCallBack(object data)
        {
            // Each tick pulses the light's port, blocking the timer thread for its Duration.
            if (data is ThreeColorEnum)
            {
                var colorEnum = (ThreeColorEnum)data;
                var ioPort = GetThreeColorLightPort(colorEnum);
                if (ioPort == null) { return; }

                SignalOutput(ioPort);
            }
        }

        #endregion

        #region  桌面读片机分拣

        /// <summary>
        /// Does nothing outside turntable detection mode; otherwise it sets up timers and sorting,
        /// and clears the feed only when not in edit mode.
        /// </summary>
        private static void StartIOMotion(bool isEdit =false)
        {
            if (!_projectSetting.IsTurntableDetectionMode) { return; }

            InitThreeColorLightTimer();

            InitSorting();
            if (!isEdit)
            {
                ClearInProcess();
            }
        }

        /// <summary>
        /// Shuts motion down in order: sorting closed, every enabled axis stopped with servo off,
        /// vibrating plate off, then lights set.
        /// </summary>
        private static void StopIOMotion()
        {
            if (!_projectSetting.IsTurntableDetectionMode) { return; }

            ClearThreeColorLightTimer();

            TurnSorting(false);
            TurnAxis(false, true);
            TurnVibratingPlate(false);
            // close all light
            TurnThreeColorLight(new ThreeColorState(ThreeColorEnum.Red, true));
            TurnThreeColorLight(new ThreeColorState(ThreeColorEnum.Green, false));
            TurnThreeColorLight(new ThreeColorState(ThreeColorEnum.Yellow, false));
        }

      

        /// <summary>
        /// 清空进料口托盘
        /// </summary>
        public static bool ClearInProcess()
        {
            // Refuses while detection is running, leaving lights and axes untouched.
            if (MainDetectMgr.IsDetecting)
            {
                LoggerHelper.Debug("当前正在检测中，无法清料");
                return false;
            }

            // 清料进行中...
            TurnThreeColorLight(new ThreeColorState(ThreeColorEnum.Red,false));
            TurnThreeColorLight(new ThreeColorState(ThreeColorEnum.Green, false));
            TurnThreeColorLight(new ThreeColorState(ThreeColorEnum.Yellow, true));
            TurnVibratingPlate(false);// 关闭震动盘

            // Sends each enabled sorting axis a 400000 distance move at the raised clearing speed;
            // the result reflects only whether the commands were issued.
            var startResult = AxisMove(400000);
            
            TurnThreeColorLight(new ThreeColorState(ThreeColorEnum.Yellow, false));
            return startResult;
        }


        /// <summary>
        /// 开启关闭三色灯（处理频率）
        /// </summary>
        /// <param name="colorLight">红黄绿三色</param>
        public static bool TurnThreeColorLight(ThreeColorState colorLight)
        {
            // Also requires the timer dictionary, which only InitThreeColorLightTimer creates in
            // turntable mode.
            if(!CheckIoController($"无法操作三色灯-{colorLight.Name}!"))
            {
                return false;
            }

            var ioPort = GetThreeColorLightPort(colorLight.Name);
            if (ioPort == null) { return false; }

            // Only Yellow and Buzzer have timers; for them Infinite starts blinking and ignores
            // TurnOn, for example Duration 300 gives a 700 ms interval with 300 ms active per
            // tick.
            if (_threeColorControlTimers.ContainsKey(colorLight.Name))
            {
                var timer = _threeColorControlTimers[colorLight.Name];
                if (colorLight.Infinite)
                {
                    timer.Interval = ioPort.Duration + 400;
                    timer.Start();
                    return true;
                }
                else
                {
                    // Stopping the timer then sleeping Duration lets a pulse already running
                    // finish before the steady level is written.
                    timer.Stop();
                    Thread.Sleep(ioPort.Duration);
                }
            }

            // The write result is ignored; true means only that a port was found.
            Write(ioPort, colorLight.TurnOn);
            return true;
        }

        /// <summary>
        /// 获取目标三色灯IO设置
        /// </summary>
        /// <param name="colorLight"></param>
        /// <returns></returns>
        private static IOPortSetting GetThreeColorLightPort(ThreeColorEnum colorLight)
        {
            // 增加 IOMode == 1 条件， 在外部升级树莓板之后， 此处 IOMode 发生改变
            var buzzerPorts = _monitorPorts.Where(x=>x.Mode == 1 && x.EventType == IOPortEventType.Buzzer);
            // Lights are output ports of Buzzer event type matched by name substring, the Chinese
            // colour character or the English word case-insensitively; the buzzer entry looks only
            // for the Chinese character.
            IOPortSetting ioPort = null;
            switch (colorLight)
            {
                case ThreeColorEnum.Red:
                    ioPort = buzzerPorts.FirstOrDefault(x => x.Name.Contains("红") || x.Name.ToLower().Contains("red"));
                    break;
                case ThreeColorEnum.Yellow:
                    ioPort = buzzerPorts.FirstOrDefault(x => x.Name.Contains("黄") || x.Name.ToLower().Contains("yellow"));
                    break;
                case ThreeColorEnum.Green:
                    ioPort = buzzerPorts.FirstOrDefault(x => x.Name.Contains("绿") || x.Name.ToLower().Contains("green"));
                    break;
                case ThreeColorEnum.Buzzer:
                    ioPort = buzzerPorts.FirstOrDefault(x => x.Name.Contains("蜂鸣") || x.Name.ToLower().Contains("鸣"));
                    break;
            }

            if (ioPort == null)
            {
                LoggerHelper.Warn($"三色灯-{colorLight}IO输出端口未配置，操作失败");
            }

            return ioPort;
        }

        /// <summary>
        /// turn on or off ThreeColorLight(alarm lights)
        /// </summary>
        [Obsolete("不支持频闪操作，请使用TurnThreeColorLight(ThreeColorState)替换!", true)]
        public static void TurnThreeColorLight(bool onRed, bool onYellow, bool onGreen, bool onBuzzer)
        {
            // Marked obsolete as an error, so any call fails to compile; it writes all four
            // outputs once with no blinking.
            if (!CheckIoController($"无法操作三色灯!"))
            {
                return;
            }

            var buttzerPorts = _monitorPorts.Where(x => x.Mode == 1 && x.EventType == IOPortEventType.Buzzer);
            // red
            var redPort = buttzerPorts.FirstOrDefault(x => x.Name.Contains("红") || x.Name.ToLower().Contains("red"));
            if (redPort == null)
            {
                LoggerHelper.Error($"三色灯{IOPortEventType.Buzzer}-红色IO输出端口未配置，操作失败");
            }
            else
            {
                Write(redPort, onRed);
            }

            //yellow
            var yelPort = buttzerPorts.FirstOrDefault(x => x.Name.Contains("黄") || x.Name.ToLower().Contains("yellow"));
            if (yelPort == null)
            {
                LoggerHelper.Error($"三色灯{IOPortEventType.Buzzer}-黄色IO输出端口未配置，操作失败");
            }
            else
            {
                Write(yelPort, onYellow);
            }

            // green
            var gPort = buttzerPorts.FirstOrDefault(x => x.Name.Contains("绿") || x.Name.ToLower().Contains("green"));
            if (gPort == null)
            {
                LoggerHelper.Error($"三色灯{IOPortEventType.Buzzer}-绿色IO输出端口未配置，操作失败");
            }
            else
            {
                Write(gPort, onGreen);
            }

            // buzzer
            var bzPort = buttzerPorts.FirstOrDefault(x => x.Name.Contains("蜂鸣") || x.Name.ToLower().Contains("鸣"));
            if (bzPort == null)
            {
                LoggerHelper.Error($"三色灯{IOPortEventType.Buzzer}-蜂鸣IO输出端口未配置，操作失败");
            }
            else
            {
                Write(bzPort, onBuzzer);
            }
        }

        #endregion

        #region 运动控制
        /// <summary>
        /// move till limit
        /// </summary>
        /// <param name="distance">move distance</param>
        public static bool AxisMove(int distance)
        {

            // Returns false when the controller is not a motion controller or no enabled sorting
            // axis exists.
            if (!TryConvertIoMotionController(out var motionController))
            {
                return false;
            }

            // Only axes that are both enabled and marked for sorting are moved.
            var movers = _ioMotionControllerSetting.AsixSettings.Where(x => x.IsEnabled && x.IsSorting).ToList();
            if (!movers.Any()) { return false; }

            // Each axis keeps its direction and ramps but runs at MaxSpeed 100000 with StopSpeed
            // 0; DistanceMove results are not checked, so true is returned once all commands are
            // sent.
            foreach (var mover in movers)
            {
                // 清料时使用更大的速度运行
                var newSetting = new IOAxisMoveSetting()
                {
                    AxisNo = mover.AxisNo,
                    MoveDir = mover.MoveDir,
                    MinSpeed = mover.MinSpeed,
                    MaxSpeed = 100000,
                    Tacc = mover.Tacc,
                    Tdec = mover.Tdec,
                    StopSpeed = 0,
                };

                motionController.DistanceMove(newSetting, mover.AxisNo, distance, 0, true);
            }
            return true;
        }

        /// <summary>
        /// turn on or off axis move by constant velocity
        /// </summary>
        /// <param name="turnOn">on or off</param>
        /// <param name="sevonOff">off with servo off</param>
        public static void TurnAxis(bool turnOn, bool sevonOff = false)
        {
            // Applies to every enabled axis, sorting or not; turning off passes sevonOff so Stop
            // can also switch the servo off.
            if (!TryConvertIoMotionController(out var motionController))
            {
                return;
            }

            foreach (var mover in _ioMotionControllerSetting.AsixSettings)
            {
                if (!mover.IsEnabled) { continue; }

                if (turnOn)
                {
                    motionController.ContinuousMove(mover, mover.AxisNo, false);
                }
                else
                {
                    motionController.Stop(mover.AxisNo, sevonOff, 0);
                }
            }
        }

        /// <summary>
        /// Sorting axes are taken regardless of IsEnabled; a failed SortingInit is shown as a
        /// tooltip and the loop continues with the next axis.
        /// </summary>
        private static void InitSorting()
        {
            if (!TryConvertIoMotionController(out var motionController)) { return; }


            var sortingAxises = _ioMotionControllerSetting.AsixSettings.Where(x => x.IsSorting).ToList();
            if (!sortingAxises.Any())
            {
                LastError = "当前尚未配置启用分拣功能的运动轴";
                LoggerHelper.Error(LastError);
                MessageCenter.Instance.Error(LastError, MessageMode.ToolTip);
                return;
            }

            foreach (var ioAxis in sortingAxises)
            {
                if (!motionController.SortingInit(_ioMotionControllerSetting.Sorting, ioAxis.AxisNo, ioAxis.MoveDir, true))
                {
                    MessageCenter.Instance.Error(motionController.LastError, MessageMode.ToolTip);
                }
            }
        }

        /// <summary>
        /// True at first and after each SortingClose; TurnSorting(true) reinitializes and starts
        /// sorting only while it is true, so repeated turn-on calls do nothing until sorting is
        /// turned off.
        /// </summary>
        private static bool _reloadSortingConfig = true;

        /// <summary>
        /// turn on or off sorting
        /// </summary>
        /// <param name="turnOn"></param>
        public static void TurnSorting(bool turnOn)
        {

            if (!TryConvertIoMotionController(out var motionController))
            {
                return;
            }

            if (turnOn)
            {
                // A failed SortingStart returns before the flag is cleared, so the next turn-on
                // call retries the full initialization.
                if (_reloadSortingConfig)
                {
                    // may be need to reload config at first time I open the app
                    InitSorting();
                    // trigger sorting
                    var sortingStart = motionController.SortingStart();
                    if (!sortingStart)
                    {
                        MessageCenter.Instance.Error(motionController.LastError, MessageMode.ToolTip);
                        return;
                    }
                    // Blocks the caller for 1500 ms after a successful start before the flag is
                    // cleared.
                    Thread.Sleep(1500);
                    LoggerHelper.Debug("开启分拣后暂停2s，解决分拣功能无法触发的bug!");
                    _reloadSortingConfig = false;
                }
            }
            else
            {
                // Closing always re-arms the flag, even when sorting was never started.
                motionController.SortingClose();
                _reloadSortingConfig = true;//关闭后下次需要重载配置
            }
        }


        /// <summary>
        /// 获取当前分拣状态
        /// </summary>
        /// <returns></returns>
        public static SortingPieceStatus GetSoringStatus()
        {
            // Returns null when no motion controller is available.
            if (TryConvertIoMotionController(out var motionController))
            {
                return motionController.GetSortingStatus();
            }
            return null;
        }


        /// <summary>
        /// 打开或关闭震动盘
        /// </summary>
        /// <param name="turnOn">开或关</param>
        /// <returns></returns>
        public static bool TurnVibratingPlate(bool turnOn)
        {
            // Writes every output port of the VibratingPlate event type; returns true even when
            // none is configured or a write fails.
            if (!CheckIoController($"无法操作震动盘!"))
            {
                return false;
            }

            var vibratingPlates = _monitorPorts.Where(x => x.Mode == 1 && x.EventType == IOPortEventType.VibratingPlate);
            foreach (var vibratingPlate in vibratingPlates)
            {
                Write(vibratingPlate, turnOn);
            }

            return true;
        }

        #endregion

        #endregion

        #region 辅助类方法

        /// <summary>
        /// 尝试转换当前IO控制卡为 运动控制卡
        /// </summary>
        /// <param name="motionController">运动控制卡</param>
        /// <returns>true:转换成功; fasle:转换失败</returns>
        public static bool TryConvertIoMotionController(out IMotionController motionController)
        {
            // The out value is null on every failure path.
            motionController = null;

            if (!CheckIoController($"无法操作运动轴!"))
            {
                return false;
            }

            // Motion control works only when the configured IO controller also implements
            // IMotionController.
            if (!(_ioController is IMotionController))
            {
                LoggerHelper.Error($"当前配置的IO卡不是运动控制卡，无法进行运动控制");
                return false;
            }

            motionController = (IMotionController)_ioController;

            return true;
        }

        /// <summary>
        /// 获取目标IO控制器
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public static IIOController GetIOControllerInstance(IOControlSetting setting)
        {
            // The model id selects the controller from the plugin factory; null comes back when no
            // factory is registered or the id is unknown.
            var modelId = setting.Model.Id;
            var controllerFactory = PluginManager.Instance.GetFactory<IIOControllerFactory>();
            var controller = controllerFactory?.GetController(modelId);
            if (controller == null) { return controller; }

            // Configures first, then connects only when not already connected; whether it ended up
            // initialized is left for callers to check.
            controller.Config(setting);
            if (controller != null && !controller.Connected)
            {
                controller.Connect();
            }

            return controller;
        }

        /// <summary>
        /// 尝试获取io控制器
        /// </summary> 
        public static bool TryGetIOContorllerInstance(out IIOController controller)
        {
            // Reloads the IO setting and replaces the shared controller and setting used by every
            // other method here, even while monitoring threads run.
            _ioControllerSetting = (ProjectManager.CurrentProject.LoadSetting<IOControlSetting>(ProjectSettingType.IoSetting));
            _ioController = GetIOControllerInstance(_ioControllerSetting);

            controller = _ioController;
            if (controller == null || !controller.Initialized)
            {
                LoggerHelper.Error("IOController 不存在或尚未初始化，请先启动程序监听");
                return false;
            }

            return true;
        }

        #endregion
    }
}
