/*
 * Holds the COM output configuration: a master ExecuteOutput switch, on by default, and a list of
 * items. Each item is bound to a CCD index or an algorithm tool, is enabled on its own, and uses
 * Mode to choose which kind of trigger it answers to.
 */
using SysaLix.EVSCore.Project;
using SysaLix.PluginCore;
using SysaLix.PluginCore.Json;
using System.Collections.Generic;

namespace SysaLix.EVSLib.OutputSetting
{
    /// <summary>
    /// COM输出设置
    /// 任意一个CCD的结果是 NG，将都会发送COM相应信号
    /// </summary>
    [JsonSerializeFlag("4fd2ace8-36a4-4d7b-b56d-4bd3891264f5")]
    public class ComOutputSetting:ISetting
    {
      
        public List<ComOutputSettingItem> SettingItems = new List<ComOutputSettingItem>();

        public bool ExecuteOutput = true;

    }

    public class ComOutputSettingItem
    {
        /// <summary>
        /// 设置项唯一id
        /// uuid
        /// </summary>
        public string Id { get; set; }
        public int CcdIndex { get; set; }
        public string AlgorithmToolId { get; set; }

        /// <summary>
        /// 是否启用项需要输出
        /// </summary>
        public bool ExecuteOutput { get; set; }

        public OutputTriggerMode Mode { get; set; }
    }
}
