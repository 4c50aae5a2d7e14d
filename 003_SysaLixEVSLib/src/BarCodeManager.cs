/*
 * A single shared instance listens to one barcode scanner, a keyboard-type HID device picked by
 * the vendor and product ids in the project's barcode settings. Start must succeed before any scan
 * arrives: it loads the settings, finds the device and subscribes to the scanner's scan event.
 * Each scanned code is first put into a buffer and then raised through a static event, marked
 * valid only when every configured rule accepts it. Consumers either handle BarCodeEventHandler or
 * pull codes with TryGetBarCode. Stop unsubscribes and disposes the scanner.
 */
using SysaLix.BarCodeScanner;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib.ConcurrentCollection;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;
using System;
using System.Linq;

namespace SysaLix.EVSLib
{
    public class BarCodeManager
    {
        /// <summary>
        /// Created once when the type is initialized; the private constructor prevents any other
        /// instance.
        /// </summary>
        public static BarCodeManager Instance
        {
            get { return _instance; }
        }

        public bool Started { get; private set; }

        /// <summary>
        /// Static, so handlers stay attached across Stop and Start; it is raised with a null
        /// sender.
        /// </summary>
        public static event EventHandler<BarCodeEventArgs> BarCodeEventHandler;

        private void OnBarCodeReceived(string barcode)
        {
            // All returns true for an empty Rules array, which is the default, so with no rules
            // every code counts as valid.
            BarCodeEventArgs e = new BarCodeEventArgs
            {
                Data = new BarCodeData
                {
                    BarCode = barcode,
                    Valid = _barCodeSetting.Rules.All(x => x.Validate(barcode))
                }
            };

            BarCodeEventHandler?.Invoke(null, e);
        }

        private BarCodeSetting _barCodeSetting;
        private BarCodeScanner.BarCodeScanner _barCodeScanner;

        /// <summary>
        /// Holds scanned codes until TryGetBarCode takes them. It is shared between the scanner's
        /// event thread and callers of TryGetBarCode.
        /// </summary>
        private SemaphoreSlimQueueWorker<string> _barCodeBuffer = new SemaphoreSlimQueueWorker<string>();

        private static BarCodeManager _instance = new BarCodeManager();
        private BarCodeManager() { }


        public bool Start()
        {
            // Once started, repeated calls return true without reloading the settings or reopening
            // the device.
            if (Started)
                return Started;

            // A missing setting falls back to defaults. Both verify flags are then false, so Start
            // logs and returns false.
            _barCodeSetting = ProjectManager.CurrentProject.LoadSetting<BarCodeSetting>(ProjectSettingType.BarCode, false) ?? new BarCodeSetting();

            if (!(_barCodeSetting.NeedToVerifyLotBarCode || _barCodeSetting.NeedToVerifyWorkpieceBarCode))
            {
                LoggerHelper.Info("Lot扫码和工件扫码都未启用，直接返回");
                return Started;
            }

            // A zero vendor or product id is treated as an unconfigured scanner.
            if (_barCodeSetting.Scanner.VenderId == 0 || _barCodeSetting.Scanner.ProductId == 0)
            {
                LoggerHelper.Warn("未配置扫描设备，直接返回");
                return Started;
            }

            // The window in the foreground at the moment Start runs is handed to the scanner.
            var hWnd = AppUtils.NativeMethod.GetForegroundWindow();
            // Picks the first keyboard device that matches both ids. Another device with the same
            // ids is ignored.
            var device = HidDevice.GetKeyboardDeviceList().FirstOrDefault(
                x => x.VendorId == _barCodeSetting.Scanner.VenderId && x.ProductId == _barCodeSetting.Scanner.ProductId);
            if (device == null)
            {
                LoggerHelper.Error($"扫码设备未找到(VenderId：{_barCodeSetting.Scanner.VenderId}, ProductId: {_barCodeSetting.Scanner.ProductId})，直接返回");
                return Started;
            }

            _barCodeScanner = new BarCodeScanner.BarCodeScanner(hWnd, device, false);
            _barCodeScanner.ScanEvent += _barCodeScanner_ScanEvent;
            Started = true;

            LoggerHelper.Info($"扫码启动，开始监听设备(VenderId：{_barCodeSetting.Scanner.VenderId}, ProductId: {_barCodeSetting.Scanner.ProductId})");

            return Started;
        }

        private void _barCodeScanner_ScanEvent(object sender, string barcode)
        {
            LoggerHelper.Debug("接收到条码：" + barcode);
            // Clearing before adding keeps only the newest code when multiple codes are not
            // allowed. For example, scans A then B leave only B for TryGetBarCode.
            if (!_barCodeSetting.MultiBarCodesAllowed)
                _barCodeBuffer.Clear();
            
            _barCodeBuffer.Add(barcode);
            OnBarCodeReceived(barcode);
        }

        /// <summary>
        /// Always logs and returns true, even when the manager was not started. Codes already in
        /// the buffer are left in place.
        /// </summary>
        public bool Stop()
        {
            if (Started)
            {
                _barCodeScanner.ScanEvent -= _barCodeScanner_ScanEvent;
                _barCodeScanner?.Dispose();
                Started = false;
            }

            LoggerHelper.Info("扫码完成，停止监听");

            return true;
        }

        /// <summary>
        /// The timeout is passed straight to the buffer's Take. Null is returned when Take reports
        /// no code.
        /// </summary>
        public string TryGetBarCode(int timeoutInMs = -1)
        {
            if (_barCodeBuffer.Take(out string barCode, timeoutInMs))
                return barCode;

            return null;
        }
    }
}
