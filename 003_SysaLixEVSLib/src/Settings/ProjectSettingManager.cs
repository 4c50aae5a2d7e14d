/*
 * Caches a project's ISetting objects by key, storing each one as <key>.json in BaseDir through a
 * single static JsonStorage. LoadSettings reloads every json file in the folder. LoadSetting reads
 * from the cache unless asked to reload. SaveSetting and DeleteSetting change both the file and
 * the cache. LoadData and SaveData go to the same storage with an explicit folder and bypass the
 * cache.
 */
using System.Collections.Generic;
using System.IO;
using SysaLix.EVSCore.Project;
using SysaLix.EVSCore.Storage;

namespace SysaLix.EVSLib.Settings
{
    public class ProjectSettingManager
    {
        private static readonly IStorage Storage = new JsonStorage();

        public string BaseDir { get; set; }
        public SortedDictionary<string, ISetting> Settings { get; } = new SortedDictionary<string, ISetting>();

        public static string SettingFileExt { get; private set; } = "json";

        #region ctor

        public ProjectSettingManager()
        {
        }

        public ProjectSettingManager(string dir)
        {
            BaseDir = dir;
        }

        #endregion

        #region 项目参数
        public void LoadSettings()
        {
            var dir = new DirectoryInfo(BaseDir);
            if (!dir.Exists) return;

            var list = dir.GetFiles("*." + SettingFileExt);
            foreach (var item in list)
            {
                var key = Path.GetFileNameWithoutExtension(item.Name);
                // The file name without its extension is the key, so Default.json becomes Default.
                // Passing reload as true forces a read from disk even when a value is already
                // cached.
                Settings[key] = LoadSetting<ISetting>(key, true);
            }
        }

        public void SaveSettings()
        {
            foreach (var kv in Settings)
            {
                SaveSetting(kv.Key, kv.Value);
            }
        }

        public void SaveSetting(ProjectSettingType key, ISetting value)
        {
            SaveSetting(key.ToString(), value);
        }

        public void SaveSetting(string key, ISetting value)
        {
            var dir = new DirectoryInfo(BaseDir);
            // The folder is created on demand, so saving into a new project directory works.
            if (!dir.Exists) dir.Create();
            Storage.Save(key, value, BaseDir);
            Settings[key] = value;
        }

        public T LoadSetting<T>(ProjectSettingType key, bool reload = false) where T : ISetting
        {
            return LoadSetting<T>(key.ToString(), reload);
        }

        public T LoadSetting<T>(string key, bool reload = false) where T : ISetting
        {
            // Without reload, a cached value is returned cast to T; that cast throws
            // InvalidCastException if another type was cached under the same key.
            if (!reload && Settings.TryGetValue(key, out var value)) return (T)value;
            var newSetting = Storage.Load<T>(key, BaseDir);
            if (newSetting != null)
            {
                Settings[key] = newSetting;
            }
            // When storage returns null the cache is left unchanged, and a fallback from
            // Common.Util.Generic<T>() is returned without being cached.
            return newSetting == null ? Common.Util.Generic<T>() : newSetting;
        }

        /// <summary>
        /// 装载数据
        /// </summary>
        public T LoadData<T>(string key, string dir)
        {
            return Storage.Load<T>(key, dir);
        }


        /// <summary>
        /// 保存数据
        /// </summary>
        public void SaveData<T>(string key, T data, string dir = null)
        {
            Storage.Save(key, data, dir);
        }


        public void DeleteSetting(string key)
        {
            Storage.Delete(key, BaseDir);
            if (Settings.ContainsKey(key))
                Settings.Remove(key);
        }

        /// <summary>
        /// 删除该项目中的所有配置文件
        /// </summary>
        public void DeleteSettings()
        {
            // The keys are copied to a list first because DeleteSetting removes entries from
            // Settings during the loop. Files that were never loaded into the cache are not
            // deleted.
            foreach (var key in new List<string>(Settings.Keys))
            {
                DeleteSetting(key);
            }
        }
        #endregion
    }
}
