/*
 * Per-project options serialized to JSON. They cover image saving switches and formats, drawing
 * options for saved result images, UI refresh intervals, detection queue limits, Lua variables and
 * statistics. ProjectManager.InitLuaVariable reads Variables and AlgorithmTool from the Default
 * copy of this setting. LastLotNo, LastWorkpieceNo and IsTurntableDetectionMode are JsonIgnore, so
 * they exist only at run time.
 */
using SysaLix.EVSCore.Project;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using SysaLix.PluginCore.Json;
using SysaLix.EVSLib.Settings;
using SysaLix.EVSCore.AlgorithmTools;

namespace SysaLix.EVSLib.Settings
{
    [JsonSerializeFlag("ba9626d4-30c4-43f1-b0f1-27bbbbc7d569")]
    public class ProjectSetting : ISetting
    {
        /// <summary>
        /// 只在全部相机的显示界面上显示NG的图片
        /// </summary>
        public bool OnlyDisplayNgImage4AllCamerasView { get; set; } = false;

        /// <summary>
        /// 允许修改算法工具编号
        /// </summary>
        public bool AllowModifyImageProcessFlowConfigNumber { get; set; } = true;


        /// <summary>
        /// 参考图像的格式
        /// </summary>
        public string ReferenceImageFormat { get; set; } = ImageFormat.Png.ToString();

        /// <summary>
        /// 是否以物理坐标和单位来显示坐标和尺寸
        /// </summary>
        public bool DisplayWithPhysicalUnit { get; set; } = true;

        /// <summary>
        /// 保存中间图像
        /// </summary>
        public bool SavePreprocessedImage { get; set; } = false;

        public bool UsingBarCodeAsImageFileName { get; set; } = false;

        /// <summary>
        /// 保存原图
        /// </summary>
        public bool SaveRawImage { get; set; } = false;

        /// <summary>
        /// 保存原图的图像分辨率，用于缩减图像大小
        /// </summary>
        public int SaveRawImageResolution { get; set; } = 0;

        /// <summary>
        /// 原图保存的格式
        /// </summary>
        public string SaveRawImageFormat { get; set; } = ImageFormat.Png.ToString();

        /// <summary>
        /// 保存NG图像
        /// </summary>
        public bool SaveNGImage { get; set; } = true;

        /// <summary>
        /// 保存OK图像
        /// </summary>
        public bool SaveOKImage { get; set; } = false;


        /// <summary>
        /// 保存OK图像的格式
        /// </summary>
        public string SaveOkImageFormat { get; set; } = ImageFormat.Png.ToString();

        /// <summary>
        /// 保存NG图像的格式
        /// </summary>
        public string SaveNgImageFormat { get; set; } = ImageFormat.Png.ToString();


        /// <summary>
        /// 保存详细图和保存OK图像的分辨率，用于缩减图像大小
        /// </summary>
        public int SaveResultImageResolution { get; set; } = 0;

        /// <summary>
        /// 保存OK图像时是否绘制算法工具ROI
        /// </summary>
        public bool SaveResultImageOkAlgorithmRoi { get; set; } = true;


        /// <summary>
        /// 保存NG图像时是否绘制算法工具ROI
        /// </summary>
        public bool SaveResultImageNgAlgorithmRoi { get; set; } = true;

        /// <summary>
        /// 保存OK图像时是否绘制算法工具的计算结果
        /// </summary>
        public bool SaveResultImageOkAlgorithmResult { get; set; } = true;

        /// <summary>
        /// 保存NG图像时是否绘制算法工具的计算结果
        /// </summary>
        public bool SaveResultImageNgAlgorithmResult { get; set; } = true;

        /// <summary>
        /// 保存NG图像时显示的算法工具内部保存信息的字体大小
        /// </summary>
        public int FontSize { get; set; } = 48;

        public int PenWidth { get; set; } = 5;

        /// <summary>
        /// Has no initializer, so a new object or a JSON file without this value leaves it at the
        /// enum's default (underlying value 0).
        /// </summary>
        public DetectionMode DetectionMode { get; set; }

        /// <summary>
        /// Derived and not serialized; it is true only for DetectionMode.Turntable.
        /// </summary>
        [JsonIgnore]
        public bool IsTurntableDetectionMode => DetectionMode == DetectionMode.Turntable;

        /// <summary>
        /// 是在保存图像时显示项目中的ID
        /// </summary>
        public bool DisplayResultAlgorithmIds { get; set; } = true;

        /// <summary>
        /// 在保存图像时显示项目中的ID时的位置
        /// </summary>
        public System.Drawing.Point ResultAlgorithmToolIdsStringLocation { get; set; } = new System.Drawing.Point(50, 50);


        /// <summary>
        /// 界面显示刷新模式，0:停止刷新，1:定时刷新
        /// </summary>
        public int DetectRefreshMode { get; set; } = 1;
        /// <summary>
        /// Defaults to false, unlike the refresh interval and mode beside it, which have non-zero
        /// initial values.
        /// </summary>
        public bool IsEnableCameraRefresh { get; set; }
        public int DetectRefreshInterval { get; set; } = 500;

        /// <summary>
        /// 界面显示是只显示NG的ROI
        /// </summary>
        public bool IsOnlyRenderNgRoi { get; set; } = true;

        /// <summary>
        /// 相机刷新时间
        /// </summary>
        public int CameraRefreshInterval { get; set; } = 500;

        public int EnqueueDetectItemMaxTimeout { get; set; } = 200;

        /// <summary>
        /// 检测源模式
        /// </summary>
        public int DetectionFeedMode { get; set; } = 1;
        
        /// <summary>
        /// 检测源对象的池子的大小
        /// </summary>
        public int DetectionObjectPoolSize { get; set; } = 10;

        public ISetting Setting { get; set; }

        /// <summary>
        /// Read by ProjectManager.InitLuaVariable and published under the Lua node EvsGlobal, but
        /// only when the list is non-empty.
        /// </summary>
        public List<AlgorithmVariable> Variables { get; set; } = new List<AlgorithmVariable>();

        public bool DetectAutoResetSequence { get; set; } = true;

        public Statistics StatisticsInfo { get; set; } = new Statistics();

        [JsonIgnore]
        public string LastLotNo { get; set; } = string.Empty;

        [JsonIgnore]
        public string LastWorkpieceNo { get; set; } = string.Empty;

        /// <summary>
        /// When this is non-null, InitLuaVariable registers its globals alongside the tools of the
        /// project's flows.
        /// </summary>
        public IAlgorithmTool AlgorithmTool { get; set; }


        /// <summary>
        /// This is a public field rather than a property; Newtonsoft.Json still serializes it by
        /// default.
        /// </summary>
        public Keys4AutoDetect Keys4AutoDetect = Keys4AutoDetect.SpaceOrEnter;

        /// <summary>
        /// 设置待检测队列的最大数量
        /// </summary>
        public int MaxQueueSize4DetectionInProgress { get; set; } = 10;
    }
}
