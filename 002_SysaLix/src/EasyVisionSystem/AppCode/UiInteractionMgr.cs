/*
 * Static hub the UI reads for run or edit mode and for the current project's image process flows
 * and their algorithm tools; it also brings cameras up. Flow and tool lookups start from
 * ProjectManager.CurrentProject and fall back to an empty list or null when the project or its
 * flow map is missing. InitCameras walks the flows in turn. For each, it swaps the configured
 * camera for the live peripheral from the plugin factory, gives it a copy of the first camera
 * config, initializes it and, for soft-trigger hardware, takes a throwaway image. Errors for a
 * flow are gathered into one message for MessageCenter.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Camera.Default;
using SysaLix.EVSCore.Common;
using SysaLix.EVSLib;
using SysaLix.EVSLib.Message;
using SysaLix.EVSLib.Project;
using SysaLix.EVSLib.Settings;
using SysaLix.Log;
using SysaLix.PluginCore.Json;
using SysaLix.PluginCore.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SysaLix.EasyVisionSystem.AppCode
{
    /// <summary>
    /// UI交互管理器
    /// </summary>
    public static class UiInteractionMgr
    {
        #region 属性

        //运行模式
        public static bool IsRunMode => AppSetting.Instance.RunMode;

        //编辑模式
        public static bool IsEditMode => !AppSetting.Instance.RunMode && !MainDetectMgr.IsStarted;

        /// <summary>
        /// 当前CCD设置是否已更改
        /// </summary>
        public static bool IsCurrentCCDSettingChanged { get; set; }

        /// <summary>
        /// 当前工程
        /// </summary>
        public static ProjectConfig CurrentProject => ProjectManager.CurrentProject;

        /// <summary>
        /// 当前图像处理流程
        /// </summary>
        public static ImageProcessFlowConfig CurrentImageProcessFlow => CurrentProject?.GetImageProcessFlow(CurrentImageProcessFlowIndex);

        /// <summary>
        /// 当前图像处理流程索引
        /// </summary>
        public static int CurrentImageProcessFlowIndex { get; set; }

        /// <summary>
        /// 当前算法工具id
        /// </summary>
        public static string CurrentAlgorithmToolId { get; set; }

        /// <summary>
        /// 获取所有图像处理流程
        /// </summary>
        public static IEnumerable<ImageProcessFlowConfig> GetImageProcessFlows => (IEnumerable<ImageProcessFlowConfig>)CurrentProject?.ImageProcessFlowMap?.Values ?? new List<ImageProcessFlowConfig>();

        /// <summary>
        /// 获取指定索引的图像处理流程
        /// </summary>
        /// <param name="ccdIndex"></param>
        /// <returns></returns>
        public static ImageProcessFlowConfig GetImageProcessFlow(int ccdIndex) => CurrentProject?.GetImageProcessFlow(ccdIndex);

        /// <summary>
        /// 获取所有算法工具
        /// </summary>
        public static IEnumerable<IAlgorithmTool> AllAlgorithmTools => CurrentProject?.ImageProcessFlowMap?.Values.SelectMany(x => x.AlgorithmTools.Values) ?? new List<IAlgorithmTool>();

        /// <summary>
        /// 获取指定相机索引的所有算法工具
        /// </summary>
        /// <param name="ccdIndex"></param>
        /// <returns></returns>
        public static IEnumerable<IAlgorithmTool> GetAlgorithmTools(int ccdIndex)
        {
            // No project or no flow map yields an empty list rather than null, so callers can
            // enumerate the result directly.
            if (CurrentProject?.ImageProcessFlowMap == null) return new List<IAlgorithmTool>();

            ImageProcessFlowConfig config;
            // Flows are keyed by camera index; an index with no flow also gives an empty list.
            if (!CurrentProject.ImageProcessFlowMap.TryGetValue(ccdIndex, out config))
            {
                return new List<IAlgorithmTool>();
            }

            return config.AlgorithmTools.Values;
        }

        /// <summary>
        /// 获取指定id的算法工具
        /// </summary>
        /// <param name="id"></param>
        /// <param name="ccdIndex">null检查所有算法工具</param>
        /// <returns></returns>
        public static IAlgorithmTool GetAlgorithmTool(string id, int? ccdIndex = null)
        {
            if (CurrentProject?.ImageProcessFlowMap == null) return null;
            // With an index, only that flow's tools are searched and an unknown index returns
            // null. Without one, every flow is searched through AllAlgorithmTools and the first
            // tool whose Id matches wins.
            if (ccdIndex != null)
            {
                ImageProcessFlowConfig config;
                if (!CurrentProject.ImageProcessFlowMap.TryGetValue(ccdIndex.Value, out config))
                {
                    return null;
                }

                return config.AlgorithmTools.Values.FirstOrDefault(x => x.Id == id);
            }

            return AllAlgorithmTools.FirstOrDefault(x => x.Id == id);
        }

        public static event EventHandler AppSettingChangeHandler;

        private static void OnAppSettingChangeHandler()
        {
            // Raised with a null sender, since the class is static.
            AppSettingChangeHandler?.Invoke(null, EventArgs.Empty);
        }
        #endregion

        #region 相机初始化
        /// <summary>
        /// 初始化相机
        /// </summary>
        public static Task InitCamerasAsync()
        {
            // Runs the whole InitCameras loop on a thread-pool thread; the task completes once
            // every flow has been tried.
            return Task.Run(InitCameras);
        }

        /// <summary>
        /// 初始化相机
        /// </summary>
        public static void InitCameras()
        {
            Profiler profiler = new Profiler();
            // Flows are initialized one after another, not in parallel; a failure in one flow is
            // reported inside InitCamera and does not stop the next.
            foreach (var item in GetImageProcessFlows)
            {
                InitCamera(item);
            }

            // Logs the total time spent across all flows.
            LoggerHelper.Debug(profiler.GetElapsedTimeString());
        }

        /// <summary>
        /// 初始化相机
        /// </summary>
        /// <param name="imageProcessFlowConfig"></param>
        private static void InitCamera(ImageProcessFlowConfig imageProcessFlowConfig)
        {
            // Holds the error text for this one flow. The finally block posts it, so the early
            // returns below still surface their message.
            StringBuilder errSb = new StringBuilder();
            try
            {
                Profiler profiler = new Profiler($"{imageProcessFlowConfig.Name}");

                if (imageProcessFlowConfig.Camera == null)
                {
                    string msg = $"CCD_{imageProcessFlowConfig.Index} 相机初始化失败，Camera为null";
                    LoggerHelper.Error(msg);
                    errSb.Append(msg + " " + Environment.NewLine);
                    return;
                }

                // Resolves the live camera object from the plugin factory by the configured model
                // and id; the configured Camera only names which device to use.
                var camera = PluginManager.Instance.GetFactory<ICameraControllerFactory>().GetPeripheral(
                    imageProcessFlowConfig.Camera.Model, imageProcessFlowConfig.Camera.Id);
                if (camera == null)
                {
                    string msg = $"CCD_{imageProcessFlowConfig.Index} 相机初始化失败，CameraId:{imageProcessFlowConfig.Camera.Id},对象未找到!";
                    LoggerHelper.Error(msg);
                    errSb.Append(msg + " " + Environment.NewLine);
                    return;
                }

                bool isLocalFileCamera = false;

                // For local file cameras the BaseDir is copied from the configured object onto the
                // live one, and these cameras also skip the warm-up capture below.
                if (camera is LocalFileCamera)
                {
                    ((LocalFileCamera)camera).BaseDir = ((LocalFileCamera)imageProcessFlowConfig.Camera).BaseDir;
                    isLocalFileCamera = true;
                }
                if (camera is LocalFileCamera3D)
                {
                    ((LocalFileCamera3D)camera).BaseDir = ((LocalFileCamera3D)imageProcessFlowConfig.Camera).BaseDir;
                    isLocalFileCamera = true;
                }

                // From here on, the flow holds the live camera in place of its configured
                // description.
                var ccdCamera = imageProcessFlowConfig.Camera = camera;

                // Locking the camera instance keeps other code that locks the same object out
                // while its config is replaced and it is initialized.
                lock (ccdCamera)
                {
                    var cameraConfigItem = imageProcessFlowConfig.CameraConfigs[0];//只有一个
                    // Only the first camera config of the flow is used; the camera receives the
                    // result of SerializingClone, not the config item itself.
                    ccdCamera.Config = cameraConfigItem.SerializingClone();

                    //兼容
                    if (ccdCamera.Config.CameraParamInfo == null)
                    {
                        // Configs without camera parameters get zero exposure and gain, so
                        // CameraParamInfo is not null after this point.
                        ccdCamera.Config.CameraParamInfo = new CameraParams()
                        {
                            ExposureInUs = 0,
                            Gain = 0
                        };
                    }

                    profiler.Start($"{imageProcessFlowConfig.Name}.Camera.Init()");
                    //初始化、链接相机
                    OperationResult operationResult = ccdCamera.Init();
                    profiler.Stop();

                    //相机初始化错误
                    if (operationResult == null || !operationResult.Success)
                    {
                        string msg = $"CCD_{imageProcessFlowConfig.Index} 相机初始化失败，CameraId:{ccdCamera?.Id}，{operationResult?.Message}!";
                        LoggerHelper.Error(msg);
                        errSb.Append(msg + " " + Environment.NewLine);
                        return;
                    }

                    profiler.Start($"{imageProcessFlowConfig.Name}.Camera.StoreCameraParam()");
                    ccdCamera.StoreCameraParam();
                    profiler.Stop();

                    // A missing TriggerInfo is treated as soft trigger.
                    bool isHardTrigger = cameraConfigItem.TriggerInfo?.IsHardTrigger ?? false;
                    //软触发相机
                    if (!isLocalFileCamera && !isHardTrigger)
                    {
                        //先把光源打开
                        if (!ccdCamera.Is3DCamera)
                        {
                            // Only 2D cameras get a soft trigger before the fetch; 3D cameras go
                            // straight to FetchImage.
                            ccdCamera.SoftTrigger();
                        }

                        //拿一张图是为了清除底层SDK缓存的图,不然UI界面第一次查看会是一幅空白图
                        var result = ccdCamera.FetchImage((uint)cameraConfigItem.TriggerInfo.FetchTimeoutInMs);
                        // A fetched image is discarded at once; a failed fetch is only logged and
                        // does not count as an initialization error.
                        if (result.Success)
                        {
                            result.Data?.Dispose();
                        }

                        LoggerHelper.Debug($"CCD{imageProcessFlowConfig.Index}-{cameraConfigItem.Index} 初始化尝试取图:{result.Success} {result.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step land here; only the message text is kept.
                errSb.Append("初始化相机出错:" + ex.Message + " " + Environment.NewLine);
            }
            finally
            {
                if (errSb.Length > 0)
                {
                    MessageCenter.Instance.Error(errSb.ToString());
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns false only when a password is required and the password dialog closes with
        /// anything other than OK.
        /// </summary>
        public static bool HasPermission()
        {
            if (AppSetting.Instance.NeedCheckPassword() &&
                 new FrmPassword().ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }

            // When passwords are enabled, the time of this successful check is recorded. This also
            // happens when NeedCheckPassword returned false and no dialog was shown.
            if (AppSetting.Instance.PasswordEnabled)
            {
                AppSetting.Instance.LastTimeEnteringPassword = DateTime.Now;
            }

            return true;
        }
    }
}
