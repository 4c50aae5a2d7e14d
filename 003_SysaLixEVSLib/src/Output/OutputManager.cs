/*
 * Builds one instance of every concrete BaseOutput subclass in this assembly and subscribes each
 * one to the three detection notifications. Later it forwards a file path to the FileOutput
 * instances among them, or disposes them. Init must run first, since SetFileOutputPath and Dispose
 * only walk the list Init fills.
 */
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Notification.Data;
using SysaLix.EVSCore.Output;
using SysaLix.EVSLib.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SysaLix.EVSLib.Output
{
    public static class OutputManager
    {
        private static List<BaseOutput> _outputInstances = new List<BaseOutput>();

        public static void Init()
        {
            var baseOutputType = typeof(BaseOutput);
            // Each type found needs a public parameterless constructor, or
            // Activator.CreateInstance throws. Calling Init again adds a second set of instances
            // and subscriptions.
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes().Where(x=>!x.IsAbstract).Where(x => x.IsSubclassOf(baseOutputType)))
            {
                var instance = (BaseOutput)Activator.CreateInstance(type);
                _outputInstances.Add(instance);
                SubcribeEvents(instance);
            }
            // The NG text for file output is copied once here, so later changes to AppSetting are
            // not seen until Init runs again.
            EVSCore.ScriptLua.EVSDataMgr.TextValue4NgValueInFileOutput = AppSetting.Instance.TextValue4NgValueInFileOutput;
        }

        private static void SubcribeEvents(BaseOutput output)
        {
            EventNotificationCenter.Subcribe<ObjectDetectionEventNotificationData>(output.OnObjectDetectionEventHandler, false);
            EventNotificationCenter.Subcribe<CCDDetectionEventNotificationData>(output.OnCCDDetectionEventHandler, false);
            EventNotificationCenter.Subcribe<AlgorithmToolEventNotificationData>(output.OnAlgorithmToolEventHandler, false);
        }

        public static void SetFileOutputPath(string filePath)
        {
            foreach (var output in _outputInstances)
            {
                if (output is FileOutput file)
                {
                    file.SetFilename(filePath);
                }
            }
        }

        private static void DisposeFile()
        {
            foreach (var output in _outputInstances)
            {
                if (output is FileOutput file)
                {
                    file.Dispose();
                }
            }
        }

        /// <summary>
        /// Only FileOutput instances are disposed, and the instance list itself is kept.
        /// </summary>
        public static void Dispose()
        {
            DisposeFile();
        }
    }
}
