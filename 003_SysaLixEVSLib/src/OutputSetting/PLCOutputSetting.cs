/*
 * Serializable PLC output settings. They hold a global switch and per-camera, per-algorithm-tool
 * items, and each item lists property names with a type and an address.
 */
using SysaLix.EVSCore.Project;
using SysaLix.PluginCore.Json;
using System.Collections.Generic;

namespace SysaLix.EVSLib.OutputSetting
{
    /// <summary>
    /// Tags the type with a fixed identifier for the plugin JSON serializer.
    /// </summary>
    [JsonSerializeFlagAttribute("c8799ea9-b98a-46f6-88a8-2440c49f50aa")]
    public class PLCOutputSetting : ISetting
    {
        /// <summary>
        /// Public fields rather than properties. Output is enabled by default.
        /// </summary>
        public bool ExecuteOutput = true;
        public List<PLCOutputSettingItem> SettingItems = new List<PLCOutputSettingItem>();
    }
    public class PLCOutputSettingItem
    {
        public string Id { get; set; }
        public int CcdIndex { get; set; }
        public string AlgorithmToolId { get; set; }
        public bool ExecuteOutput { get; set; }
        public OutputTriggerMode Mode { get; set; }
        public List<PLCOutputPropertyItem> OutputPropertyItemList { get; set; } = new List<PLCOutputPropertyItem>();
    }
    public class PLCOutputPropertyItem
    {
        /// <summary>
        /// Defaults to an empty string, never null, for a new item.
        /// </summary>
        public string PropertyName { get; set; } = "";
        public string Type { get; set; } = "";
        public string Address { get; set; } = "";
    }
}
