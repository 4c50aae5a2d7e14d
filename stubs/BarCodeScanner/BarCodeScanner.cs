// Stands in for the scanner of the SysaLix.BarCodeScanner library (HID keyboard-mode barcode
// scanners): a plain device that never scans.
using System;

namespace SysaLix.BarCodeScanner
{
    /// <summary>
    /// Listens to one HID device for the window hWnd; this stand-in never raises ScanEvent.
    /// </summary>
    public class BarCodeScanner : IDisposable
    {
        public BarCodeScanner(IntPtr hWnd, HidDevice device, bool exclusive)
        {
        }

        public event EventHandler<string> ScanEvent;

        public void Dispose()
        {
            ScanEvent = null;
        }
    }
}
