using SysaLix.EVSCore.Project;

namespace SysaLix.EVSCore.Peripheral
{
    /// <summary>
    /// The TCP peer that results are written to.
    /// </summary>
    public class NetworkSetting : ISetting
    {
        /// <summary>
        /// Address of the peer; empty for none.
        /// </summary>
        public string IP { get; set; }

        public int Port { get; set; }
    }
}
