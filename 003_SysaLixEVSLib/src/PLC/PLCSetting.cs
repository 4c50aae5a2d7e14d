using SysaLix.EVSCore.Project;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSLib.PLC
{
    /// <summary>
    /// The PLC connection setting of a project (saved under ProjectSettingType.PLC).
    /// </summary>
    [JsonSerializeFlag("3f0c2b8e-6d4a-4c1e-9a57-2e8d1b7c5a90")]
    public class PLCSetting : ISetting
    {
    }
}
