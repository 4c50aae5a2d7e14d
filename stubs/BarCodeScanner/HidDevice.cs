// Stands in for the HID device list of the SysaLix.BarCodeScanner library (HID keyboard-mode
// barcode scanners).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SysaLix.BarCodeScanner
{
    /// <summary>
    /// An attached HID device, known by its vendor and product ids.
    /// </summary>
    public class HidDevice
    {
        private const string HidDevicesFolder = "/sys/bus/hid/devices";

        public int VendorId { get; set; }

        public int ProductId { get; set; }

        /// <summary>
        /// The HID devices attached to this machine, read from the names of the Linux sysfs
        /// entries ("bus:vendor:product.instance", in hex). Empty where there is no such folder.
        /// </summary>
        public static IEnumerable<HidDevice> GetKeyboardDeviceList()
        {
            var devices = new List<HidDevice>();
            if (!Directory.Exists(HidDevicesFolder))
            {
                return devices;
            }
            foreach (var path in Directory.GetDirectories(HidDevicesFolder))
            {
                var parts = Path.GetFileName(path).Split(':', '.');
                if (parts.Length == 4
                    && int.TryParse(parts[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int vendorId)
                    && int.TryParse(parts[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int productId))
                {
                    devices.Add(new HidDevice { VendorId = vendorId, ProductId = productId });
                }
            }
            return devices;
        }
    }
}
