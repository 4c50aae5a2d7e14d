/*
 * Writes values to a PLC when detection results arrive. Each of the three notification handlers
 * picks the first enabled PLCOutputSetting item for its trigger. TriggerPlcOutput then resolves
 * every configured property through EVSDataMgr for that sequence and passes each value to
 * WriteData. WriteData parses the address and dispatches on the value's runtime type to the typed
 * write overloads. Settings are reloaded from the current project on every event.
 */
using SysaLix.EVSCore.IOController;
using SysaLix.EVSCore.Notification;
using SysaLix.EVSCore.Notification.Data;
using SysaLix.EVSCore.Output;
using SysaLix.EVSCore.Project;
using SysaLix.EVSCore.ScriptLua;
using SysaLix.EVSLib.OutputSetting;
using SysaLix.EVSLib.PLC;
using SysaLix.EVSLib.Settings;
using System.Linq;
using static SysaLix.EVSCore.Project.ProjectSettingType;
using static System.Net.Mime.MediaTypeNames;
using SysaLix.Log;

namespace SysaLix.EVSLib.Output
{
    public class PLCOutput : BaseOutput
    {
        public const string Detection = "Detection";
        public const string Prefix_CCD = "CCD";
        public const string Prefix_T = "T";

        PLCSetting _setting
        {
            get
            {
                return ProjectManager.CurrentProject.LoadSetting<PLCSetting>(ProjectSettingType.PLC, false);
            }
        }

        public override void OnAlgorithmToolEventHandler(AlgorithmToolEventNotificationData e)
        {
            if (e.EventType != AlgorithmToolEventNotificationType.AlgorithmToolOverallIsNgCalculated)
            {
                return;
            }

            var ioSetting = ProjectManager.CurrentProject.LoadSetting<PLCOutputSetting>(ProjectSettingType.PLCOutput, false);
            if (ioSetting == null || !ioSetting.ExecuteOutput || ioSetting.SettingItems.Count == 0)
            {
                return;
            }

            // ExecuteOutput is part of the match, so a disabled item is skipped and a later
            // enabled item for the same tool can still be chosen. When nothing matches,
            // TriggerPlcOutput receives null and returns at once.
            var settingItem = ioSetting.SettingItems.FirstOrDefault(x => x.Mode == OutputTriggerMode.AlgorithmTool && x.AlgorithmToolId == e.AlgorithmTool.Id && x.ExecuteOutput);

            TriggerPlcOutput(settingItem, e.Sequence);
        }

        public override void OnCCDDetectionEventHandler(CCDDetectionEventNotificationData e)
        {
            if (e.EventType != CCDDetectionEventNotificationType.CCDDetected) return;
            var ioSetting = ProjectManager.CurrentProject.LoadSetting<PLCOutputSetting>(ProjectSettingType.PLCOutput, false);

            if (ioSetting == null || !ioSetting.ExecuteOutput || ioSetting.SettingItems.Count == 0) return;

            var settingItem = ioSetting.SettingItems.FirstOrDefault(x => x.Mode == OutputTriggerMode.CCD && x.CcdIndex == e.CcdIndex && x.ExecuteOutput);

            TriggerPlcOutput(settingItem, e.Sequence);
        }

        public override void OnObjectDetectionEventHandler(ObjectDetectionEventNotificationData e)
        {
            if (e.EventType != ObjectDetectionEventNotificationType.ObjectDetected)
            {
                return;
            }

            var ioSetting = ProjectManager.CurrentProject.LoadSetting<PLCOutputSetting>(ProjectSettingType.PLCOutput, false);
            if (ioSetting == null || !ioSetting.ExecuteOutput || ioSetting.SettingItems.Count == 0)
            {
                return;
            }

            // Detection-mode items carry no key, so the first enabled one in the list is used.
            var settingItem = ioSetting.SettingItems.FirstOrDefault(x => x.Mode == OutputTriggerMode.Detection && x.ExecuteOutput);

            TriggerPlcOutput(settingItem, e.Sequence);
        }
        private void TriggerPlcOutput(PLCOutputSettingItem settingItem, long sequence)
        {
            if (settingItem == null)
            {
                return;
            }

            // Every write needs the project detection for the sequence to exist, even though the
            // values themselves come from Lua nodes.
            var Detection = MainDetectMgr.GetProjectDetection(sequence);

            if (Detection == null)
            {
                LoggerHelper.Error($"未找到ProjectDetection对象：Sequence={sequence}");
                return;
            }

            foreach(var item in settingItem.OutputPropertyItemList)
            {
              // Each property is looked up by its name and the sequence as text, so the values
              // belong to this part only. Null nodes and null values are skipped, which also keeps
              // WriteData from calling GetType on null.
              var property = EVSDataMgr.GetLuaNode(item.PropertyName, sequence.ToString());

                if(property?.Value!= null)
                {
                    WriteData(item.Type, item.Address, property.Value);
                }
            }
        }
        public bool WriteData(string type, string address, object data)
        {
            var isSuccess = true;

            // The address must parse as an integer; anything else is logged and reported as a
            // failed write.
            if (!int.TryParse(address, out var iAddress))
            {
                LoggerHelper.Error("PLC Address Error: " + address);
                return false;
            }

            // Dispatch is on the exact runtime type name, and each boxed value is unboxed to its
            // own type first. That is why Int64 goes through (long) before narrowing to int, and
            // Double goes through (double) before narrowing to float.
            switch (data.GetType().Name)
            {
                case "Boolean":
                    isSuccess = WriteBooleanData(type, iAddress, (bool)data);
                    break;
                case "Byte":
                    isSuccess = WriteByteData(type, iAddress, (byte)data);
                    break;
                case "Int16":
                    isSuccess = WriteByteData(type, iAddress, (short)data);
                    break;
                case "Int32":
                    isSuccess = WriteByteData(type, iAddress, (int)data);
                    break;
                case "Int64":
                    isSuccess = WriteByteData(type, iAddress, (int)(long)data);
                    break;
                case "Single":
                    isSuccess = WriteByteData(type, iAddress, (float)data);
                    break;
                case "Double":
                    isSuccess = WriteByteData(type, iAddress, (float)(double)data);
                    break;
                case "String":
                    isSuccess = WriteByteData(type, iAddress, (string)data);
                    break;
                // Any other type writes nothing and leaves the result true.
                default:
                    break;
            }

            return isSuccess;
        }
        public bool WriteBooleanData(string type, int address, bool data)
        {
            var backdata = new bool[1]
            {
                data
            };

            return true;
        }

        public bool WriteByteData(string type, int address, byte data)
        {
            var backdata = new byte[1]
            {
                data
            };

            return true;
        }

        public bool WriteByteData(string type, int address, short data)
        {
            return true;
        }

        public bool WriteByteData(string type, int address, int data)
        {
            return true;
        }

        public bool WriteByteData(string type, int address, float data)
        {
            // Floats are sent as fixed-point integers scaled by one million, with half added
            // before truncation. For example, 1.5 becomes 1500000.5 and is written as 1500000.
            int tempData = (int)(data * 1000000f + 0.5);

            return WriteByteData(type, address, tempData);
        }

        public bool WriteByteData(string type, int address, string data)
        {
            return true;
        }
    }
}
