/*
 * Sends text out over a serial port configured in the project. Start opens the port, creates a
 * queue and starts a background thread. The thread takes strings from the queue, appends the
 * configured EndChars and sends each one. Producers call EnqueueData, which refuses data until
 * Start has fully succeeded. Stop closes the port, cancels the thread's token and disposes the
 * queue. Incoming port data only sets a flag through ReceivedMethod.
 */
using SysaLix.EVSCore.Peripheral;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib.ConcurrentCollection;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;
using System;
using System.Threading;
using SysaLix.EVSLib.Common;

namespace SysaLix.EVSLib
{
    public static class ComMonitorMgr
    {
        private static CancellationTokenSource _ioOutputTokenSource;
        private static SemaphoreSlimQueueWorker<string> _comOutputQueue;
        private static Thread _ioOutputThread;

        private static COMCommication _comPort;
        private static PeripheralComSetting _comSetting;

        public static bool Started { get; private set; }

        private static bool bReceivedData = false;

        public static bool Start()
        {
            _comSetting = ProjectManager.CurrentProject.LoadSetting<PeripheralComSetting>(
                ProjectSettingType.PeripheralCommunication, false) ?? new PeripheralComSetting();

            // An empty COMPort name means serial output is not configured. Start returns false
            // without touching any port.
            if (_comSetting == null || string.IsNullOrEmpty(_comSetting.COMPort))
            {
                LoggerHelper.Info("无COM配置，无需启动COM线程");
                return false;
            }

            _comPort = new COMCommication();
            // If the port fails to open, LastError is logged and no thread or queue is created, so
            // Started stays false.
            if (!_comPort.OpenComPort(_comSetting.COMPort, _comSetting.BaudRate, _comSetting.Parity, _comSetting.DataBits, _comSetting.StopBits))
            {
                LoggerHelper.Warn("COM打开失败：" + _comPort.LastError);
                return false;
            }

            // The receive callback is hooked before the output thread starts.
            _comPort.ReceivedMethod = ReceivedMethod;

            _ioOutputTokenSource = new CancellationTokenSource();
            _comOutputQueue = new SemaphoreSlimQueueWorker<string>();
            // A background thread does not keep the process alive at exit.
            _ioOutputThread = new Thread(OutputComDataProcess) { IsBackground = true };
            _ioOutputThread.Start();

            LoggerHelper.Info("COM输出线程启动");

            // Started is set last, so EnqueueData rejects data until the queue and thread exist.
            Started = true;

            return true;
        }

        public static bool Stop()
        {
            if (!Started)
                return true;

            // The port is closed before cancelling. A send still in progress may then fail, and
            // the worker's general catch ends the thread.
            _comPort.CloseComPort();

            _ioOutputTokenSource.Cancel();

            _comOutputQueue?.Dispose();
            _comOutputQueue = null;

            Started = false;

            return true;
        }

        private static void OutputComDataProcess()
        {
            try
            {
                // Take is given the token and a 100 ms timeout, so the loop re-checks cancellation
                // between waits.
                while (!_ioOutputTokenSource.IsCancellationRequested)
                {
                    int begin = Environment.TickCount;

                    if (_comOutputQueue.Take(out string data, _ioOutputTokenSource.Token, 100))
                    {
                        // Each message gets the configured terminator, for example "OK" becomes
                        // "OK" followed by EndChars.
                        data += _comSetting.EndChars;
                        _comPort?.SendData(data);

                        LoggerHelper.Debug($"输出到{_comSetting.COMPort}，内容：{data}，耗时：{Environment.TickCount - begin}ms");
                    }
                }

                LoggerHelper.Info("COM输出线程结束");
            }
            catch (OperationCanceledException e)
            {
                LoggerHelper.Error($"COM输出线程出错，线程已取消：{e}");
            }
            catch (Exception e)
            {
                LoggerHelper.Error($"COM输出线程出错：{e}");
            }
        }

        /// <summary>
        /// Returns false before Start, after Stop, or for null or empty data. Otherwise it returns
        /// the result of the queue's Add.
        /// </summary>
        public static bool EnqueueData(string data)
        {
            if (!Started)
                return false;

            if (_comOutputQueue == null || string.IsNullOrEmpty(data))
                return false;

            return _comOutputQueue.Add(data);
        }

        /// <summary>
        /// Only records that some data arrived; the received text itself is discarded.
        /// </summary>
        public static void ReceivedMethod(string str)
        {
            bReceivedData = true;
        }
    }
}
