using System.IO.Ports;
using SysaLix.EVSCore.Project;

namespace SysaLix.EVSCore.Peripheral
{
    /// <summary>
    /// The serial port that results are written to.
    /// </summary>
    public class PeripheralComSetting : ISetting
    {
        /// <summary>
        /// Port name, e.g. COM1; empty for none.
        /// </summary>
        public string COMPort { get; set; }

        public int BaudRate { get; set; } = 9600;

        public Parity Parity { get; set; } = Parity.None;

        public int DataBits { get; set; } = 8;

        public StopBits StopBits { get; set; } = StopBits.One;

        /// <summary>
        /// Appended to every message sent.
        /// </summary>
        public string EndChars { get; set; } = "\r\n";
    }
}
