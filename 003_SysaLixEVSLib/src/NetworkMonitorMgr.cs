/*
 * Sends text to a TCP peer set in the project's network settings. Start connects once, then runs a
 * background thread that takes strings from a queue, encodes them as UTF-8 and writes them to the
 * stream. No terminator is added. EnqueueData refuses data until Start succeeds. Stop closes the
 * stream and client, cancels the thread's token and disposes the queue.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SysaLix.EVSCore.Peripheral;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib.ConcurrentCollection;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;

namespace SysaLix.EVSLib
{
    public static class NetworkMonitorMgr
    {
        private static CancellationTokenSource _tokenSource;
        private static SemaphoreSlimQueueWorker<string> _networkOutputQueue;
        private static Thread _networkOutputThread;

        private static TcpClient _tcpClient;
        /// <summary>
        /// Obtained once per Start and shared with the worker thread.
        /// </summary>
        private static NetworkStream _networkStream;
        private static NetworkSetting _networkSetting;

        public static bool Started { get; private set; }

        /// <summary>
        /// Returns false when no IP is configured or the connect fails; in both cases the thread
        /// does not start and Started stays false.
        /// </summary>
        public static bool Start()
        {
            _networkSetting = ProjectManager.CurrentProject.LoadSetting<NetworkSetting>(
                ProjectSettingType.PeripheralNetwork, false) ?? new NetworkSetting();

            // An empty IP means network output is not configured.
            if (_networkSetting == null || string.IsNullOrEmpty(_networkSetting.IP))
            {
                LoggerHelper.Info("无网络配置，无需启动网络输出线程");
                return false;
            }

            _tcpClient = new TcpClient();
            try
            {
                // Connect blocks the calling thread until it connects or throws.
                _tcpClient.Connect(_networkSetting.IP, _networkSetting.Port);
                _networkStream = _tcpClient.GetStream();
            }
            catch (Exception e)
            {
                LoggerHelper.Error("网络连接失败：" + e.Message, e);
                // Closing the client on failure leaves no open socket from the failed attempt.
                _tcpClient.Close();
                _networkStream = null;
                return false;
            }

            _tokenSource = new CancellationTokenSource();
            _networkOutputQueue = new SemaphoreSlimQueueWorker<string>();
            _networkOutputThread = new Thread(OutputNetworkDataProcess) { IsBackground = true };
            _networkOutputThread.Start();

            LoggerHelper.Info("网络输出线程启动");

            Started = true;

            return true;
        }

        public static bool Stop()
        {
            if (!Started)
                return true;

            // Closing the connection before cancelling can make a write in progress throw, which
            // ends the thread through the general catch.
            _networkStream?.Close();
            _tcpClient.Close();

            _tokenSource.Cancel();

            _networkOutputQueue?.Dispose();
            _networkOutputQueue = null;

            Started = false;

            return true;
        }

        private static void OutputNetworkDataProcess()
        {
            try
            {
                while (!_tokenSource.IsCancellationRequested)
                {
                    int begin = Environment.TickCount;

                    // Take is given the token and a 100 ms timeout, so cancellation is re-checked
                    // between waits.
                    if (_networkOutputQueue.Take(out string data, _tokenSource.Token, 100))
                    {
                        //发送数据
                        byte[] buffer = Encoding.UTF8.GetBytes(data);
                        // Writes the raw UTF-8 bytes with no delimiter, so separate messages may
                        // arrive joined at the receiver.
                        _networkStream.Write(buffer, 0, buffer.Length);

                        LoggerHelper.Debug(
                            $"输出到({_networkSetting.IP}:{_networkSetting.Port})，内容：{data}，耗时：{Environment.TickCount - begin}ms");
                    }
                }

                LoggerHelper.Info("网络输出线程结束");
            }
            catch (OperationCanceledException e)
            {
                LoggerHelper.Error($"网络输出线程出错，线程已取消：{e}");
            }
            catch (Exception e)
            {
                LoggerHelper.Error($"网络输出线程出错：{e}");
            }
        }

        /// <summary>
        /// Returns false before Start, after Stop, or for null or empty data. Otherwise it returns
        /// the queue's Add result.
        /// </summary>
        public static bool EnqueueData(string data)
        {
            if (!Started)
                return false;

            if (_networkOutputQueue == null || string.IsNullOrEmpty(data))
                return false;

            return _networkOutputQueue.Add(data);
        }
    }
}
