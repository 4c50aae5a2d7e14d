/*
 * Static registry of projects keyed by name. Init points FileDirectory at Config and Projects
 * folders under a base directory and then scans the project folder, keeping one ProjectConfig per
 * name. Load switches CurrentProject, disposing the previous one, records its name in AppSetting
 * and rebuilds the Lua globals from the project's flows and its Default setting. Add, Delete and
 * Update change the in-memory map and the files on disk together. Init must run first, since every
 * path comes from FileDirectory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SysaLix.EVSCore;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Project;
using SysaLix.EVSCore.ScriptLua;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSLib.Settings
{
    public static class ProjectManager
    {
        #region fields
        /// <summary>
        /// Sorted by name, so ProjectNames, Projects and the first-key fallback in Load all follow
        /// that order.
        /// </summary>
        private static SortedDictionary<string, ProjectConfig> _projects = new SortedDictionary<string, ProjectConfig>();
        #endregion fields

        #region properties
        public static ProjectConfig CurrentProject { get; set; }
        #endregion properties

        public static void Init(string baseDir)
        {
            string configFolder = Path.Combine(baseDir, "Config");
            string projectFolder = Path.Combine(baseDir, "Projects");
            FileDirectory.Init(configFolder, projectFolder);

            LoadAllProject();
        }
        public static int ProjectCount => _projects.Count;
        public static IEnumerable<string> ProjectNames => _projects.Select(x => x.Value.Name);

        public static IEnumerable<ProjectConfig> Projects => _projects.Values;

        /// <summary>
        /// Clears and rebuilds the map from the immediate subfolders of the project folder. A
        /// subfolder counts when it holds a .json file whose name starts with ProjectConfig; the
        /// first such file is deserialized and its BaseDir is set to that subfolder. A name already
        /// taken by an earlier folder is logged and skipped, so the first folder in enumeration
        /// order wins. If no folder qualifies, a default project is created and added.
        /// </summary>
        private static void LoadAllProject()
        {
            _projects.Clear();

            string baseDir = FileDirectory.ProjectFolder;
            DirectoryInfo source = new DirectoryInfo(baseDir);
            LoggerHelper.Info($"从目录下读取项目文件: {source.FullName}");
            DirectoryInfo dir = new DirectoryInfo(baseDir);
            System.IO.DirectoryInfo[] projectDirs = dir.GetDirectories();
            foreach (var subDir in projectDirs)
            {
                var fileInfos = subDir.GetFiles("*.json");
                FileInfo fileInfo = fileInfos?.FirstOrDefault(x => x.Name.StartsWith("ProjectConfig"));

                if (fileInfo == null) continue;
                var json = File.ReadAllText(fileInfo.FullName);
                var project = json.Deserialize<ProjectConfig>();
                if (project == null) continue;
                project.BaseDir = subDir.FullName;

                if (_projects.ContainsKey(project.Name))
                {
                    // Reduces the folder path to its last segment, only for the warning text. For
                    // example, a path ending in Projects\A gives A.
                    string dirName = fileInfo.DirectoryName;
                    if (dirName.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        dirName = dirName.Substring(0, dirName.Length - 1);
                    }
                    int num = dirName.LastIndexOf(Path.DirectorySeparatorChar);
                    if (num > 0)
                    {
                        dirName = dirName.Substring(num + 1);
                    }

                    LoggerHelper.Warn($"项目无效：{dirName} 中的项目名称({project.Name})已经存在，不能再次添加到系统中");
                }
                else
                {
                    _projects.Add(project.Name, project);
                    LoggerHelper.Info($"项目有效：{project.Name}");
                }
            }
            // Ensures at least one project exists. Add also gives the new project a process flow
            // and saves it to disk.
            if (_projects.Count == 0)
            {
                Add(ProjectManager.Create());
            }
        }

        public static bool IsExist(string key)
        {
            return _projects.ContainsKey(key);
        }



        /// <summary>
        /// An empty key means AppSetting.LastProjectName, and a name not in the map falls back to
        /// the first sorted name. Loading the project that is already current returns early, so the
        /// Lua variables are not rebuilt in that case.
        /// </summary>
        public static void Load(string key, bool changeLogDir = true)
        {
            string loadKey = string.IsNullOrWhiteSpace(key) ? AppSetting.Instance.LastProjectName : key;

            if (!IsExist(loadKey))
            {
                loadKey = _projects.Keys.FirstOrDefault();
            }

            if (string.IsNullOrWhiteSpace(loadKey))
            {
                LoggerHelper.Error("Load Project Error,No Project exist!!");
                return;
            }

            if (CurrentProject?.Name == loadKey)
            {
                return;
            }

            // The previous name is captured before disposal and passed to the new project's Load.
            string currentProjectName = CurrentProject?.Name;

            CurrentProject?.Dispose();
            CurrentProject = _projects[loadKey];
            CurrentProject.Load(changeLogDir, currentProjectName);

            AppSetting.Instance.LastProjectName = CurrentProject.Name;
            // Saved in the background so that the next start reopens this project; the Lua globals
            // are rebuilt only after CurrentProject is set.
            AppSetting.SaveAsync();
            InitLuaVariable();
        }

        /// <summary>
        /// Loads a project from any folder without adding it to the map, updating LastProjectName
        /// or rebuilding the Lua variables. Returns false when the folder or a ProjectConfig*.json
        /// file is missing, or when deserialization returns null.
        /// </summary>
        public static bool LoadProjectFromDir(string dir, bool changeLogDir = true)
        {
            System.IO.DirectoryInfo projectDir = new System.IO.DirectoryInfo(dir);
            if (!projectDir.Exists) return false;
            var fileInfos = projectDir.GetFiles("*.json");
            FileInfo fileInfo = fileInfos?.FirstOrDefault(x => x.Name.StartsWith("ProjectConfig"));
            if (fileInfo == null) return false;
            var json = File.ReadAllText(fileInfo.FullName);
            var project = json.Deserialize<ProjectConfig>();
            if (project == null) return false;
            project.BaseDir = projectDir.FullName;
            CurrentProject?.Dispose();
            CurrentProject = project;
            CurrentProject.Load(changeLogDir, null);
            return true;
        }

        public static ProjectConfig Get(string name)
        {
            // An unknown name leaves project at its default value, so the method returns null.
            _projects.TryGetValue(name, out ProjectConfig project);
            return project;
        }

        /// <summary>
        /// Removes the EvsGlobal Lua node, then registers globals for every algorithm tool in every
        /// flow of CurrentProject. It then publishes the Default setting's variables under
        /// EvsGlobal and registers that setting's own algorithm tool. CurrentProject must be set
        /// before this runs. If LoadSetting returns null, the flow tools stay registered but no
        /// variables are added.
        /// </summary>
        public static void InitLuaVariable()
        {
            EVSDataMgr.RemoveLuaNode("EvsGlobal");
            foreach (var flow in CurrentProject.ImageProcessFlowMap.Values)
            {
                EVSDataMgr.InitAlgorithmToolGlobalLuaVariable(flow.AlgorithmTools.Values.ToArray<IAlgorithmTool>());
            }

            var setting = CurrentProject.LoadSetting<ProjectSetting>(ProjectSettingType.Default);
            if (setting == null)
            {
                LoggerHelper.Error($"{CurrentProject.Name}加载Default.json文件出错");
                return;
            }

            if (setting.Variables != null && setting.Variables.Count > 0)
            {
                EVSDataMgr.SetProjectLuaVariable("EvsGlobal", setting.Variables.ToArray());
            }

            if (setting.AlgorithmTool != null)
            {
                EVSDataMgr.InitAlgorithmToolGlobalLuaVariable(new[] { setting.AlgorithmTool });
            }
        }


        /// <summary>
        /// Rejects a duplicate name by returning false. A project with no flows gets one new flow,
        /// keyed by the flow's Index, before it is stored. The map entry is added before Save runs;
        /// any exception is logged and the method returns false.
        /// </summary>
        public static bool Add(ProjectConfig project)
        {
            try
            {
                if (IsExist(project.Name))
                {
                    LoggerHelper.Warn($"Add Project Fail, Name:{project.Name} is Exist!!!");
                    return false;
                }

                if (project.ImageProcessFlowMap.Count == 0)
                {
                    var processFlow = project.CreateProcessFlow();
                    project.ImageProcessFlowMap.Add(processFlow.Index, processFlow);
                }

                _projects.Add(project.Name, project);
                project.Save();

                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("Add Project Error!", ex);
                return false;
            }
        }

        /// <summary>
        /// A key that does not exist counts as success and returns true. If the project's own
        /// Delete returns false, the map entry is kept and the method returns false.
        /// </summary>
        public static bool Delete(string key)
        {
            try
            {
                if (!IsExist(key))
                {
                    LoggerHelper.Warn($"Delete Project({key}) Failed, Project Not Exist");
                    return true;
                }
                if (!_projects[key].Delete())
                {
                    LoggerHelper.Error($"Delete Project({key}) Failed, IO Error");
                    return false;
                }

                var result = _projects.Remove(key);

                if (result)
                    LoggerHelper.Info($"Delete Project({key}) Successfully");
                else
                    LoggerHelper.Error($"Delete Project({key}) Failed");

                return result;
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"Delete Project({key}) Error", ex);
                return false;
            }
        }

        /// <summary>
        /// Only replaces an existing name, so a project whose Name changed is treated as unknown.
        /// The map entry is replaced only after Save returns without throwing.
        /// </summary>
        public static bool Update(ProjectConfig project)
        {
            try
            {
                if (!IsExist(project.Name))
                {
                    LoggerHelper.Warn($"Update Project Fail, Name:{project.Name} not Exist!!!");
                    return false;
                }

                project.Save();
                _projects[project.Name] = project;

                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("Update Project Error!", ex);
                return false;
            }
        }

        /// <summary>
        /// The number starts from the count, e.g. three projects give "设定04", and moves up past
        /// names already in use.
        /// </summary>
        public static ProjectConfig Create()
        {
            int num = _projects.Count + 1;
            while (IsExist($"设定{num.ToString("D2")}")) num++;
            return new ProjectConfig($"设定{num.ToString("D2")}", "默认描述");
        }
    }

}
