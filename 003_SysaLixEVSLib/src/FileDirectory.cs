/*
 * Provides the application's folder paths. The image, detect-result and log folders are read from
 * AppSetting on every access. The config, project, camera and local-file-camera folders default to
 * subfolders of the application base directory. Init replaces the config and project folders and
 * creates any folder still missing, and GetFiles lists files for one or more search patterns.
 */
using System;
using System.Collections.Generic;
using System.IO;

using SysaLix.EVSLib.Settings;
using SysaLix.Log;

namespace SysaLix.EVSLib
{
    public static class FileDirectory
    {
        /// <summary>
        /// 保存图像的文件夹名称
        /// </summary>
        public static string SavedImageFolder
        {
            // Read on each access, so a change to AppSetting's image directory moves this folder
            // without another call to Init.
            get { return AppSetting.Instance.BaseDir4Image2Save; }
        }

        /// <summary>
        /// Defaults to a folder under the application base directory until Init replaces it with
        /// the configured one.
        /// </summary>
        public static string GlobalConfigFolder { get; private set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");

        public static string ProjectFolder { get; private set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects");

        public static string CameraSettingFolder { get; private set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cameras");

        public static string SavedDetectResultFolder
        {
            get { return AppSetting.Instance.BaseDir4FileOutput; }
        }

        public static string LocalFileCameraFolder { get; private set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalFileCameraDir");

        public static string LocalFileCamera3DFolder { get; private set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalFileCamera3DDir");

        public static string LogFolder
        {
            get { return AppSetting.Instance.BaseDir4Log; }
        }

        /// <summary>
        /// 初始化文件目录操作接口，如果文件夹不存在则会自动创建
        /// </summary>
        /// <param name="configFolder"></param>
        /// <param name="projectFolder"></param>
        public static void Init(string configFolder, string projectFolder)
        {
            // Assigned before the try block, so the new paths stay in effect even if folder
            // creation fails.
            GlobalConfigFolder = configFolder;
            ProjectFolder = projectFolder;

            // Folders are created in order. The first exception stops the remaining creations and
            // is only logged, so the caller sees no error.
            try
            {
                if (!Directory.Exists(ProjectFolder))
                    Directory.CreateDirectory(ProjectFolder);

                if (!Directory.Exists(GlobalConfigFolder))
                    Directory.CreateDirectory(GlobalConfigFolder);

                if (!Directory.Exists(CameraSettingFolder))
                    Directory.CreateDirectory(CameraSettingFolder);

                // These paths come from AppSetting.Instance, so its settings must already be
                // loaded.
                if (!Directory.Exists(SavedImageFolder))
                    Directory.CreateDirectory(SavedImageFolder);

                if (!Directory.Exists(SavedDetectResultFolder))
                    Directory.CreateDirectory(SavedDetectResultFolder);

                if (!Directory.Exists(LocalFileCameraFolder))
                    Directory.CreateDirectory(LocalFileCameraFolder);
                if (!Directory.Exists(LocalFileCamera3DFolder))
                    Directory.CreateDirectory(LocalFileCamera3DFolder);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("Init File Directory Error!", ex);
            }
        }

        public static string[] GetFiles(string path, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            return GetFiles(path, searchOption, "*.*");
        }

        /// <summary>
        /// Runs Directory.GetFiles once per pattern and merges the results, so a file matched by
        /// two patterns appears twice.
        /// </summary>
        public static string[] GetFiles(string path, SearchOption searchOption = SearchOption.TopDirectoryOnly, params string[] searchPatterns)
        {
            var allFiles = new List<string>();
            try
            {
                // A null pattern array falls back to matching every file.
                if (searchPatterns == null)
                    searchPatterns = new[] { "*.*" };
                foreach (var searchPattern in searchPatterns)
                {
                    allFiles.AddRange(Directory.GetFiles(path, searchPattern, searchOption));
                }
                // Sorted with the default string comparer. If a pattern throws, the error is
                // logged and the files gathered so far are returned unsorted.
                allFiles.Sort();
            }
            catch (Exception ex)
            {
                LoggerHelper.Error($"IO GetFiles Error:{path} {searchPatterns}", ex);
            }

            return allFiles.ToArray();
        }
    }
}
