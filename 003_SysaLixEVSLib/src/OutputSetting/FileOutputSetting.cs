/*
 * Holds the file output configuration: a master switch that is on by default, the number of
 * decimal places (3 unless set), a per-SN file flag, and the list of columns to write.
 */
using SysaLix.EVSCore.Project;
using SysaLix.PluginCore;
using SysaLix.PluginCore.Json;
using System.Collections.Generic;

namespace SysaLix.EVSLib.OutputSetting
{
    [JsonSerializeFlag("ff00598f-2800-4305-9913-46c9c6e7d07c")]
    public class FileOutputSetting : ISetting
    {
        public bool ExecuteOutput { get; set; } = true;

        public List<FileOutputSettingItem> SettingItems { get; set; } = new List<FileOutputSettingItem>();

        public int DecimalPlaceNumber { get; set; } = 3;

        /// <summary>
        /// 一个SN一个文件(CCD)
        /// </summary>
        public bool SaveFilePerSN { get; set; }
    }

    public class FileOutputSettingItem
    {
        /// <summary>
        /// Each column item is enabled on its own and carries a property path, a column order that
        /// defaults to 1, and a header title.
        /// </summary>
        public bool ExecuteOutput { get; set; }

        /// <summary>
        /// 项目属性名称(比如T#.NAME.NAME）
        /// </summary>
        public string PropertyName { get; set; } = "";

        /// <summary>
        /// 所属列排序
        /// </summary>
        public int Sequence { get; set; } = 1;

        /// <summary>
        /// 标题名
        /// </summary>
        public string Title { get; set; } = "";
    }
}
