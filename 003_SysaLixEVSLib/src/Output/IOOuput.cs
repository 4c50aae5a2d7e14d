/*
 * Turns inspection results into digital output signals. It handles algorithm-tool, per-CCD and
 * whole-object detection notifications and picks the matching IOOutputSetting item. It then maps
 * an OK/NG result or a level string to a port through GetIOPort and fires that port through
 * IOMonitorMgr. Settings are reloaded from the current project on every event, so the class keeps
 * no state of its own. In turntable detection mode, algorithm-tool results take a separate path
 * that pulses the port through the motion controller's TriggerBlow instead of SignalOutput.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.IOController;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Notification.Data;
using SysaLix.EVSCore.Output;
using SysaLix.EVSCore.Project;
using SysaLix.EVSLib.IOController;
using SysaLix.EVSLib.OutputSetting;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;
using System;
using System.Linq;

namespace SysaLix.EVSLib.Output
{
    public class IOOuput : BaseOutput
    {
        public override void OnAlgorithmToolEventHandler(AlgorithmToolEventNotificationData e)
        {
            // Only the event raised once a tool's overall NG state is known carries a final
            // result, so every other algorithm-tool event is ignored.
            if (e.EventType != AlgorithmToolEventNotificationType.AlgorithmToolOverallIsNgCalculated)
            {
                return;
            }

            var ioSetting =ProjectManager.CurrentProject.LoadSetting<IOOutputSetting>(ProjectSettingType.IOOutput, false);
            // Output needs three things: the project setting must exist, its master switch must be
            // on, and it must have at least one item. If any of these is missing, the handler ends
            // without logging.
            if (ioSetting == null || !ioSetting.ExecuteOutput || ioSetting.SettingItems.Count == 0)
            {
                return;
            }
            //如果是转盘的话使用tool的IO输出结果
            var p = ProjectManager.CurrentProject.LoadSetting<Settings.ProjectSetting>(ProjectSettingType.Project, false);
            // Turntable mode skips the Mode check and the port lookups below, and is handled
            // entirely by the blow handler.
            if (p.IsTurntableDetectionMode)
            {
                TurntableAlgorithmToolIoOutputHandler(ioSetting, e);
                return;
            }

            // Here an item only matches when its Mode is AlgorithmTool. If several items share a
            // tool id, the first one wins.
            var settingItem = ioSetting.SettingItems.Find(s =>
                s.AlgorithmToolId == e.AlgorithmTool.Id && s.Mode == OutputTriggerMode.AlgorithmTool);
            if (settingItem == null || !settingItem.ExecuteOutput)
            {
                return;
            }

            int okPort, ngPort, iPort;
            // Calculation tools report a graded level instead of a plain OK/NG, so their port
            // comes from the level string itself.
            if (e.AlgorithmTool is IMathematicalOperationTool)
            {
                //属于计算工具
                var ansProperty = e.AlgorithmTool.OutputProperties.Values.FirstOrDefault(x => x.Property.ValueType == PropertyValueType.level);

                // A missing property or value becomes an empty string. GetIOPort(string) maps that
                // to -1, because it starts with neither OK nor NG.
                var levelString = ansProperty?.Value?.ToString() ?? string.Empty;

                var port = ioSetting.GetIOPort(levelString);

                LoggerHelper.Debug($"Sequence:{e.Sequence} T{e.AlgorithmTool.Id} {ansProperty?.Property.Code}={levelString}，准备IO输出到通道{port}");
                if (IOMonitorMgr.SignalOutput(port))
                {
                    LoggerHelper.Debug($"Sequence:{e.Sequence} T{e.AlgorithmTool.Id} IO输出完成");
                }
            }
            else
            {
                // The item's Ok and Ng fields hold level strings such as OK1 or NG2, and each is
                // looked up in its own list. An unknown or empty string gives port 0.
                okPort = ioSetting.GetIOPort(true,settingItem.Ok);
                ngPort = ioSetting.GetIOPort(false,settingItem.Ng);
                var ng = e.AlgorithmTool.IsNg;
                // Both ports are resolved before choosing so the log line can report them. For
                // example, with Ok=OK1 mapped to port 3 and Ng=NG1 mapped to port 4, a passing
                // part is signalled on port 3.
                iPort = ng ? ngPort : okPort;

                LoggerHelper.Debug($"Sequence:{e.Sequence} T{e.AlgorithmTool.Id} 执行完成，结果NG：{e.AlgorithmTool.IsNg}，准备IO输出到通道{iPort}，OK为通道{okPort}，NG为通道{ngPort}");
                if (IOMonitorMgr.SignalOutput(iPort))
                {
                    LoggerHelper.Debug($"Sequence:{e.Sequence} T{e.AlgorithmTool.Id} IO输出完成");
                }
            }
        }
        /// <summary>
        /// 转盘处理输出
        /// </summary>
        void TurntableAlgorithmToolIoOutputHandler(IOOutputSetting setting ,AlgorithmToolEventNotificationData eventNotificationData)
        {
            // The tick count is taken first so the final log line reports the milliseconds spent
            // on the lookup and the blow.
            int tick = Environment.TickCount;
            var algorithmTool = eventNotificationData.AlgorithmTool;
            var Sequence = eventNotificationData.Sequence;
            // The item is matched on tool id alone, with no Mode check, so any item bound to the
            // tool can drive the blow.
            var settingItem = setting.SettingItems.FirstOrDefault(s => s.AlgorithmToolId == algorithmTool.Id);
            if (settingItem == null || !settingItem.ExecuteOutput)
            {
                return;
            }
            IMotionController io;
            // Blowing needs the IO device as an IMotionController. If the conversion fails, the
            // event is dropped without a log entry.
            if (!IOMonitorMgr.TryConvertIoMotionController(out io))
            {
                return;
            }

            if (algorithmTool is IMathematicalOperationTool)
            {
                //属于计算工具
                var ansProperty = algorithmTool.OutputProperties.Values.FirstOrDefault(x => x.Property.Name == "ANS0");

                // With no ANS0 value, nothing is blown and only the timing line is logged.
                if (ansProperty?.Value != null)
                {
                    var levelString = ansProperty.Value.ToString();
                    var port = setting.GetIOPort(levelString);
                    LoggerHelper.Debug($"{Sequence} T{algorithmTool.Id} 计算工具，输出算法等级:{ansProperty.Property.Code}={levelString},吹气IO:{port}");
                    // A level with no port configured (-1 or 0) blows nothing.
                    if (port > 0) io.TriggerBlow((ushort)port);

                }
            }
            else
            {
                // Ordinary tools are mapped onto fixed level strings, so only the level-1 entries
                // of OkSetting and NgSetting are used on this path.
                var levelString = algorithmTool.IsNg ? "NG1" : "OK1";
                var port = setting.GetIOPort(levelString);
                LoggerHelper.Debug($"{Sequence}  T{algorithmTool.Id} 算法工具，输出算法等级:{levelString},吹气IO:{port}");
                if (port > 0) io.TriggerBlow((ushort)port);

            }

            var span = Environment.TickCount - tick;
            LoggerHelper.Debug($"{Sequence}  T{algorithmTool.Id} 算法工具NG判定输出结束,耗时:{span}ms");
        }

        public override void OnCCDDetectionEventHandler(CCDDetectionEventNotificationData e)
        {
            if (e.EventType != CCDDetectionEventNotificationType.CCDDetected)
            {
                return;
            }
            var ioSetting = ProjectManager.CurrentProject.LoadSetting<IOOutputSetting>(ProjectSettingType.IOOutput, false);
            if (ioSetting == null || !ioSetting.ExecuteOutput || ioSetting.SettingItems.Count == 0)
            {
                return;
            }
            // The item must be in CCD mode and match the camera index of the event.
            var settingItem = ioSetting.SettingItems.FirstOrDefault(s => s.CcdIndex == e.CcdIndex && s.Mode==OutputTriggerMode.CCD);
            if (settingItem == null || !settingItem.ExecuteOutput)
            {
                return;
            }

            // The per-CCD result is looked up by sequence and camera index. When it is missing,
            // the whole-object result is fetched only so the error log can list which result keys
            // do exist.
            var imageProcessFlowDetection = MainDetectMgr.GetImageProcessFlowDetection(e.Sequence, e.CcdIndex);
            if (imageProcessFlowDetection == null)
            {
                var detection = MainDetectMgr.GetProjectDetection(e.Sequence);
                if (detection == null)
                {
                    LoggerHelper.Error($"Sequence:{e.Sequence}, CCDIndex:{e.CcdIndex} 物料检测结果IO输出出错，检测结果不存在");
                }
                else
                {
                    LoggerHelper.Error($"Sequence:{e.Sequence}, CCDIndex:{e.CcdIndex} CCD检测结果IO输出出错，检测结果不存在，DetectionInfo.DetectionResult.Keys=[{string.Join(",", detection.DetectionResult.Keys)}]");
                }
                return;
            }
            var okPort = ioSetting.GetIOPort(true,settingItem.Ok);
            var ngPort = ioSetting.GetIOPort(false,settingItem.Ng);


            var ng = imageProcessFlowDetection.IsNG;
            var iPort = ng ? ngPort : okPort;
            LoggerHelper.Info($"Sequence:{e.Sequence},CCDIndex:{e.CcdIndex} 执行完成，结果NG：{ng}，准备IO输出到通道{iPort}，OK为通道{okPort}，NG为通道{ngPort}");
            if (IOMonitorMgr.SignalOutput(iPort))
            {
                LoggerHelper.Info($"Sequence:{e.Sequence},CCDIndex:{e.CcdIndex} IO输出完成");
            }
        }

        public override void OnObjectDetectionEventHandler(ObjectDetectionEventNotificationData e)
        {
            if (e.EventType != ObjectDetectionEventNotificationType.ObjectDetected)
            {
                return;
            }
            var ioSetting = ProjectManager.CurrentProject.LoadSetting<IOOutputSetting>(ProjectSettingType.IOOutput, false);
            if (ioSetting == null || !ioSetting.ExecuteOutput || ioSetting.SettingItems.Count == 0)
            {
                return;
            }
            // Detection-mode items are not tied to a camera or tool, so only the first such item
            // in the list is ever used.
            var settingItem = ioSetting.SettingItems.FirstOrDefault(s => s.Mode == OutputTriggerMode.Detection);
            if (settingItem == null || !settingItem.ExecuteOutput)
            {
                return;
            }

            var Detection = MainDetectMgr.GetProjectDetection(e.Sequence);
            if (Detection == null)
            {
                LoggerHelper.Error($"Sequence:{e.Sequence} 物料检测结果IO输出出错，检测结果不存在");
                return;
            }
            var okPort = ioSetting.GetIOPort(true,settingItem.Ok);
            var ngPort = ioSetting.GetIOPort(false,settingItem.Ng);


            // The verdict comes from the project-level detection for this sequence rather than
            // from any single CCD.
            var ng =Detection.IsNG;
            var iPort = ng ? ngPort : okPort;
            LoggerHelper.Debug($"Sequence:{e.Sequence} 物料检测完成，结果NG：{ng}，准备IO输出到通道{iPort}，OK为通道{okPort}，NG为通道{ngPort}");
            if (IOMonitorMgr.SignalOutput(iPort))
            {
                LoggerHelper.Debug($"Sequence:{e.Sequence}  物料检测IO输出完成");
            }
        }
    }
}
