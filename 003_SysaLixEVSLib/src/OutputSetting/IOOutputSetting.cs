/*
 * Maps OK/NG level strings to IO port numbers and holds the IO output items that IOOuput reads. A
 * port is found by building each entry's LevelString from its flag and level and comparing it with
 * the requested string.
 */
using SysaLix.EVSCore.Project;
using SysaLix.PluginCore;
using SysaLix.PluginCore.Json;
using System.Collections.Generic;
using System.Linq;

namespace SysaLix.EVSLib.OutputSetting
{
    /// <summary>
    /// IO输出设置
    /// 任意一个CCD的结果是 NG，将都会发送IO相应信号
    /// </summary>
    [JsonSerializeFlag("51d8b43d-8c6d-4258-9327-ebb57cae425d")]
    public class IOOutputSetting : ISetting
    {
        public int GetIOPort(bool port4Ok, string levelString)
        {
            // The list is chosen by port4Ok, not by each entry's Is4Ok, and the comparison is
            // exact and case-sensitive. For example, an NgSetting entry with Is4Ok false, Level 2
            // and Port 5 answers GetIOPort(false, "NG2") with 5, while "ng2" or any unmatched
            // string returns 0.
            var pitem = (port4Ok ? OkSetting : NgSetting).FirstOrDefault(s => s.LevelString.Equals(levelString));
            if (pitem != null)
            {
                return pitem.Port;
            }
            return 0;
        }

        public int GetIOPort(string levelString)
        {
            // Routes by prefix, so "OK3" searches OkSetting and "NG1" searches NgSetting. Any
            // other string, including an empty one, returns -1, and null throws.
            if (levelString.StartsWith("OK"))
            {
                return GetIOPort(true, levelString);
            }
            else if (levelString.StartsWith("NG"))
            {
                return GetIOPort(false, levelString);
            }
            return -1;
        }

        /// <summary>
        /// Ok的IO输出端口设置列表
        /// </summary>
        public List<IOOutputSettingPortItem> OkSetting = new List<IOOutputSettingPortItem>();
        /// <summary>
        /// Ng的IO输出端口设置列表
        /// </summary>
        public List<IOOutputSettingPortItem> NgSetting = new List<IOOutputSettingPortItem>();

        public List<IOOutputSettingItem> SettingItems = new List<IOOutputSettingItem>();

        public bool ExecuteOutput = true;
    }

    public class IOOutputSettingPortItem
    {
        public const string Ok = "OK";
        public const string Ng = "NG";

        public int Level { get; set; }
        /// <summary>
        /// 对应的具体端口号（1-8）
        /// </summary>
        public int Port { get; set; }
        /// <summary>
        /// OK/NG
        /// </summary>
        public bool Is4Ok { get; set; } = true;
        /// <summary>
        /// OK1/ OK2/ NG1/ NG2/
        /// </summary>
        public string LevelString
        {
            get
            {
                // Level is appended as a plain integer, so Level 1 gives OK1 or NG1 and Level 0
                // gives OK0.
                return (Is4Ok ? Ok : Ng) + Level.ToString();
            }
        }
    }

    public class IOOutputSettingItem
    {
        /// <summary>
        /// 设置项唯一id
        /// uuid
        /// </summary>
        public string Id { get; set; }
        public int CcdIndex { get; set; }
        public string AlgorithmToolId { get; set; }

        /// <summary>
        /// Ok and Ng hold level strings such as OK1. The empty default matches no entry, which
        /// gives port 0.
        /// </summary>
        public string Ok { get; set; } = "";

        public string Ng { get; set; } = "";

        /// <summary>
        /// 是否启用项需要输出
        /// </summary>
        public bool ExecuteOutput { get; set; }

        public OutputTriggerMode Mode { get; set; }
    }
}
