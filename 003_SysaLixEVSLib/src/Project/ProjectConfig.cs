using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using SysaLix.EVSCore.Project;
using SysaLix.EVSCore.Storage;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSLib.Project
{
    /// <summary>
    /// A project: its name and dates in BaseDir/ProjectConfig.json, one image process flow per CCD
    /// in BaseDir/ImageProcessFlow, and its settings, one file per key, in BaseDir/Setting.
    /// </summary>
    public class ProjectConfig : IDisposable
    {
        public const string ConfigFileName = "ProjectConfig.json";

        private static readonly IStorage Storage = new JsonStorage();

        private ProjectSettingManager _settingManager;

        public ProjectConfig()
        {
        }

        /// <summary>
        /// A new project, in its own folder under the projects folder.
        /// </summary>
        public ProjectConfig(string name, string desc)
        {
            Name = name;
            Description = desc;
            CreatedDateTime = DateTime.Now;
            ModifiedDateTime = CreatedDateTime;
            BaseDir = Path.Combine(FileDirectory.ProjectFolder, name);
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public DateTime CreatedDateTime { get; set; }

        public DateTime ModifiedDateTime { get; set; }

        [JsonIgnore]
        public string BaseDir { get; set; }

        /// <summary>
        /// The flows by CCD index; filled by Load (and by ProjectManager.Add for a new project).
        /// </summary>
        [JsonIgnore]
        public SortedDictionary<int, ImageProcessFlowConfig> ImageProcessFlowMap { get; } = new SortedDictionary<int, ImageProcessFlowConfig>();

        private string ImageProcessFlowDir => Path.Combine(BaseDir, "ImageProcessFlow");

        private ProjectSettingManager SettingManager
        {
            get
            {
                if (_settingManager == null)
                {
                    _settingManager = new ProjectSettingManager(Path.Combine(BaseDir, "Setting"));
                }
                return _settingManager;
            }
        }

        /// <summary>
        /// Reads the flows from disk, with their reference and mask images and their tools.
        /// </summary>
        /// <param name="changeLogDir">not used: the log folder is fixed by SysaLix.Log</param>
        /// <param name="prevProject">the project loaded before, for the log</param>
        public void Load(bool changeLogDir, string prevProject)
        {
            LoggerHelper.Info($"加载项目: {Name} (之前的项目: {prevProject})");
            ImageProcessFlowMap.Clear();
            var dir = new DirectoryInfo(ImageProcessFlowDir);
            if (!dir.Exists) return;

            foreach (var file in dir.GetFiles("*." + ProjectSettingManager.SettingFileExt))
            {
                var key = Path.GetFileNameWithoutExtension(file.Name);
                try
                {
                    var flow = Storage.Load<ImageProcessFlowConfig>(key, ImageProcessFlowDir);
                    if (flow == null) continue;
                    flow.Project = this;
                    flow.Load();
                    ImageProcessFlowMap[flow.Index] = flow;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error($"项目{Name}的图像处理流程{key}加载出错", ex);
                }
            }
        }

        /// <summary>
        /// Writes the project file and every flow.
        /// </summary>
        public void Save()
        {
            foreach (var flow in ImageProcessFlowMap.Values)
            {
                flow.Project = this;
                flow.Save();
            }
            SaveModifiedDateTime();
        }

        public void SaveModifiedDateTime()
        {
            ModifiedDateTime = DateTime.Now;
            Directory.CreateDirectory(BaseDir);
            File.WriteAllText(Path.Combine(BaseDir, ConfigFileName), this.Serialize());
        }

        /// <summary>
        /// Deletes the project folder; false when that fails.
        /// </summary>
        public bool Delete()
        {
            try
            {
                Dispose();
                if (Directory.Exists(BaseDir))
                {
                    Directory.Delete(BaseDir, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"删除项目{Name}出错", ex);
                return false;
            }
        }

        public ImageProcessFlowConfig GetImageProcessFlow(int index)
        {
            ImageProcessFlowMap.TryGetValue(index, out var flow);
            return flow;
        }

        /// <summary>
        /// A new flow with the next free CCD index; it is not added to the map.
        /// </summary>
        public ImageProcessFlowConfig CreateProcessFlow()
        {
            var index = ImageProcessFlowMap.Count == 0 ? 0 : ImageProcessFlowMap.Keys.Max() + 1;
            return new ImageProcessFlowConfig { Index = index, Project = this };
        }

        public T LoadSetting<T>(ProjectSettingType key, bool reload = false) where T : ISetting
        {
            return SettingManager.LoadSetting<T>(SettingKey(key), reload);
        }

        public void SaveSetting(ProjectSettingType key, ISetting value)
        {
            SettingManager.SaveSetting(SettingKey(key), value);
        }

        /// <summary>
        /// The file name of a setting: the first declared name of its value, so that every alias
        /// of a setting reads and writes the same file on any runtime.
        /// </summary>
        private static string SettingKey(ProjectSettingType key)
        {
            return typeof(ProjectSettingType).GetFields(BindingFlags.Public | BindingFlags.Static)
                .First(x => (ProjectSettingType)x.GetValue(null) == key).Name;
        }

        /// <summary>
        /// Releases the flows' images and tools; Load reads them again.
        /// </summary>
        public void Dispose()
        {
            foreach (var flow in ImageProcessFlowMap.Values)
            {
                flow.Dispose();
            }
            ImageProcessFlowMap.Clear();
            _settingManager = null;
        }
    }
}
