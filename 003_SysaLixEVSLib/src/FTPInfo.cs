/*
 * Holds FTP connection settings as a project setting; Port defaults to 21, and Valid, which is not
 * serialized, is true only when Host is non-empty.
 */
using SysaLix.EVSCore.Project;
using SysaLix.PluginCore.Json;
using Newtonsoft.Json;

namespace SysaLix.EVSLib
{
    [JsonSerializeFlag("4786947c-1783-440a-85e1-42ef16cfbee6")]
    public class FTPInfo : ISetting
    {
        public string Host { get; set; }

        public int Port { get; set; } = 21;

        public string Username { get; set; }

        public string Password { get; set; }

        public string Dir { get; set; }

        [JsonIgnore]
        public bool Valid
        {
            get { return !string.IsNullOrEmpty(Host); }
        }
    }
}
