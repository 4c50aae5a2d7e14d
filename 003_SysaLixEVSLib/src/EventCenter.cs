/*
 * A static event hub, marked obsolete in favour of EventNotificationCenter, through which editing
 * and detection windows tell each other about CCD configuration, algorithm tools, colour picking,
 * ROI properties and input signals. Each Raise or On method invokes its matching static event only
 * when that event has subscribers. Most of these methods pass null as the sender, and a few
 * forward the caller's sender. Handlers run synchronously on the raising thread, and the static
 * events keep their subscribers referenced until they unsubscribe. The event-argument classes that
 * follow carry the data for these events.
 */
using System;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Preprocessor;
using System.Collections.Generic;

namespace SysaLix.EVSLib
{
    // 当修改算法工具数据的时候，需要调用该类的对应的方法来通知其它窗口
    [Obsolete("使用 EventNotificationCenter 替换")]
    public static class EventCenter
    {
        #region CCD

        #region CCD配置完成需要刷新CCD采集的图片

        /// <summary>
        /// 当CCD配置界面CCD配置完成之后，需要触发该事件，通知其它界面刷新CCD窗口图像
        /// </summary>
        public static event EventHandler CcdConfigFinished;

        /// <summary>
        /// CCD配置完成，刷新图像
        /// </summary>
        /// <param name="tabPageBarControl"></param>
        /// <param name="args"></param>
        public static void RaiseCcdConfigFinished(object tabPageBarControl, EventArgs args)
        {
            // Passes the caller's sender through unchanged, unlike most raisers here, which send
            // null.
            CcdConfigFinished?.Invoke(tabPageBarControl, args);
        }

        #endregion

        #endregion

        #region 算法工具

        /// <summary>
        /// 算法工具参数需要改变，用以显示在模态对话框中
        /// </summary>
        public static event EventHandler<AlgorithmToolModalEventArgs> AlgorithmToolShowModalHandler;

        /// <summary>
        /// 算法工具对象数据开始编辑
        /// </summary>
        /// <param name="args"></param>
        public static void RaiseAlgorithmToolEditing(AlgorithmToolModalEventArgs args)
        {
            // The sender is null, so handlers get the tool and the OnDialogResultOk callback only
            // from the arguments.
            AlgorithmToolShowModalHandler?.Invoke(null, args);
        }

        public static event EventHandler<AlgorithmToolEventArgs> AlgorithmToolAppearanceRefreshHandler;

        public static void OnAlgorithmToolAppearanceRefreshHandler(AlgorithmToolEventArgs args)
        {
            // Raised with a null sender; the null-conditional call makes raising with no
            // subscribers do nothing.
            AlgorithmToolAppearanceRefreshHandler?.Invoke(null, args);
        }

        public static event EventHandler<AlgorithmToolEventArgs> AlgorithmToolDetectRenderHandler;

        public static void RaiseAlgorithmToolDetectRender(AlgorithmToolEventArgs args)
        {
            AlgorithmToolDetectRenderHandler?.Invoke(null, args);
        }

        public static event EventHandler<ImagePreprocessPreviewEventArgs> ImagePreprocessPreviewHandler;

        /// <summary>
        /// Forwards the caller's sender together with the tool and its preprocessor list.
        /// </summary>
        public static void RaiseImagePreprocessPreviewHandler(object sender, ImagePreprocessPreviewEventArgs args)
        {
            ImagePreprocessPreviewHandler?.Invoke(sender, args);
        }
        

        public static event EventHandler RoiToolSelectHandler;

        /// <summary>
        /// Carries no data beyond the sender and a plain EventArgs.
        /// </summary>
        public static void RaiseRoiToolSelectHandler(object sender, EventArgs args)
        {
            RoiToolSelectHandler?.Invoke(sender, args);
        }

        public static event EventHandler<AlgorithmToolEventArgs> AlgorithmToolDetectRoiRenderHandler;

        public static void RaiseAlgorithmToolDetectRoiRenderHandler(AlgorithmToolEventArgs args)
        {
            AlgorithmToolDetectRoiRenderHandler?.Invoke(null, args);
        }

        /// <summary>
        /// 检测流程完毕，可以用于通知工位
        /// </summary>
        public static event EventHandler<ProjectDetectionFinishedEventArgs> ProjectDetectionFinished;

        /// <summary>
        /// Carries the whole ProjectDetection through ProjectDetectionFinishedEventArgs, with a
        /// null sender.
        /// </summary>
        public static void OnProjectDetectionFinished(ProjectDetectionFinishedEventArgs args)
        {
            ProjectDetectionFinished?.Invoke(null, args);
        }
        #region 算法工具参数应用到其它相同算法工具类型

        /// <summary>
        /// 算法工具参数需要应用到其它调用该类型算法工具的工具
        /// </summary>
        public static event EventHandler<AlgorithmToolEventArgs> CcdChangeForToolItemFocued;

        /// <summary>
        /// 算法工具参数需要应用到其它调用该类型算法工具的工具
        /// </summary>
        public static void OnCcdChangeForToolItemFocued(AlgorithmToolEventArgs e)
        {
            CcdChangeForToolItemFocued?.Invoke(null, e);
        }

        #endregion

        #region 算法工具检测完毕

        /// <summary>
        /// 检测流程完毕需要刷新界面结果，算法已经执行完毕，检测之后的工作
        /// </summary>
        public static event EventHandler<AlgorithmToolEventArgs> ImageProcessFlowFinished;

        public static void OnImageProcessFlowFinished(AlgorithmToolEventArgs args)
        {
            ImageProcessFlowFinished?.Invoke(null, args);
        }
        #endregion

        #region 2020.8.29 刷新NavBar表头统计数据

        public static event EventHandler<AlgorithmToolEventArgs> CcdChangeForNavBarGroupFocued;

        public static void OnCcdChangeForNavBarGroupFocued(AlgorithmToolEventArgs e)
        {
            CcdChangeForNavBarGroupFocued?.Invoke(null, e);
        }

        #region 2020.11.25 添加准备拾取颜色的事件通知

        /// <summary>
        /// 开始拾取颜色
        /// </summary>
        public static event EventHandler<ColorPickEventArgs> BeginPickColorHandler;

        public static void OnBeginPickColorHandler(ColorPickEventArgs e)
        {
            BeginPickColorHandler?.Invoke(null, e);
        }

        public static event EventHandler<ColorPickEventArgs> PickColorArgsChangedHandler;

        public static void OnPickColorArgsChangedHandler(ColorPickEventArgs e)
        {
            PickColorArgsChangedHandler?.Invoke(null, e);
        }
        #endregion

        #region 2021.1.29 修改CanvasTools属性
        /// <summary>
        /// roi属性触发
        /// </summary>
        public static event EventHandler<RoiPropertiesEventArgs> RoiPropertiesChangedHandler;

        public static void OnRoiPropertiesChangedHandler(RoiPropertiesEventArgs e)
        {
            RoiPropertiesChangedHandler?.Invoke(null, e);
        }
        #endregion

        /// <summary>
        /// 2021.1.30 拾取颜色完成任务
        /// </summary>
        public static event EventHandler<IColorPickUpInfo> ImagePickedColorFinished;

        /// <summary>
        /// Uses the colour-pick interface directly as the event argument rather than an EventArgs
        /// subclass.
        /// </summary>
        public static void OnImagePickedColorFinished(IColorPickUpInfo args)
        {
            ImagePickedColorFinished?.Invoke(null, args);
        }
        #endregion
        #endregion

        public static event EventHandler<SignalInputChannelEventArgs> SignalInputChannelHandler;

        /// <summary>
        /// Channel, Count and IsEventStart travel in a class with public fields rather than
        /// properties.
        /// </summary>
        public static void OnSignalInputChannel(SignalInputChannelEventArgs args)
        {
            SignalInputChannelHandler?.Invoke(null, args);
        }

        public static event EventHandler<CameraSignalEventArgs> CameraSingalHandler;

        public static void OnCameraSingalHandler(CameraSignalEventArgs args)
        {
            CameraSingalHandler?.Invoke(null, args);
        }
    }


    /// <summary>
    /// Shared argument for the tool refresh events; Sequence stays 0 when the constructor that
    /// takes only a CCD index is used.
    /// </summary>
    public class AlgorithmToolEventArgs : EventArgs
    {
        /// <summary>
        /// 检测时获取检测结果的索引，用IcdConfigPageIndex来表示，并不是工位名称的索引
        /// </summary>
        public long Sequence { get; set; }
        /// <summary>
        /// 获取多相机的工位类型对应的CCD索引，取值范围在[0,n]之间，当使用单个CCD时，
        /// 对应的索引为0
        /// </summary>
        public int CcdIndex { get; set; }

        /// <summary>
        /// CCD索引下的算法工具列表
        /// </summary>
        public IAlgorithmTool[] AlgorithmTools { get; set; }

        /// <param name="ccdIndex">工位类型对应的CCD索引</param>
        /// <param name="algorithmTools">工位下的算法工具列表</param>
        public AlgorithmToolEventArgs(int ccdIndex, params IAlgorithmTool[] algorithmTools)
        {
            // Calling with only ccdIndex gives an empty tool array through params, while an
            // explicit null leaves AlgorithmTools null.
            CcdIndex = ccdIndex;
            AlgorithmTools = algorithmTools;
        }

        /// <summary>
        /// Form used for detection results, where Sequence identifies the capture the tools were
        /// run on.
        /// </summary>
        public AlgorithmToolEventArgs(int ccdIndex, long sequence, params IAlgorithmTool[] algorithmTools)
        {
            CcdIndex = ccdIndex;
            Sequence = sequence;
            AlgorithmTools = algorithmTools;
        }
    }

    /// <summary>
    /// Pairs one tool with the preprocessors to preview; the list is not copied, so handlers share
    /// the sender's list.
    /// </summary>
    public class ImagePreprocessPreviewEventArgs : EventArgs
    {
        public IAlgorithmTool AlgorithmTool { get; set; }

        public List<IPreprocessor> Preprocessors { get; set; }
    }

    /// <summary>
    /// Carries the tool and the colour-pick data for BeginPickColorHandler and
    /// PickColorArgsChangedHandler.
    /// </summary>
    public class ColorPickEventArgs : EventArgs
    {
        public IAlgorithmTool AlgorithmTool { get; set; }

        /// <summary>
        /// 相机可能取2张图
        /// 相机的相对坐标
        /// </summary>
        public IColorPickUpInfo ColorPickInfo { get; set; }

    }


    /// <summary>
    /// Argument for AlgorithmToolShowModalHandler, raised through RaiseAlgorithmToolEditing.
    /// </summary>
    public class AlgorithmToolModalEventArgs : EventArgs
    {
        /// <summary>
        /// 算法工具
        /// </summary>
        public IAlgorithmTool AlgorithmTool { get; set; }

        /// <summary>
        /// 刷新事件执行完毕之后，刷新SpyWork界面中控件数据的动作
        /// </summary>
        public Action OnDialogResultOk { get; set; }

        /// <summary>
        /// 判断是否为添加模式，在EditNewToolDialogForm2界面中需要，避免出现循环逻辑
        /// 这个属性并不是必要的，存在的原因是历史遗留，
        /// 为避免逻辑较多，但是修改很多逻辑风险较大
        /// 在应用默认属性到其它没有修改过的算法工具时需要使用该属性判断
        /// </summary>
        public bool IsAddMode { get; set; }
    }

    /// <summary>
    /// Argument for RoiPropertiesChangedHandler, pairing a tool with the canvas elements drawn for
    /// it.
    /// </summary>
    public class RoiPropertiesEventArgs : EventArgs
    {
        /// <summary>
        /// 算法工具
        /// </summary>
        public IAlgorithmTool AlgorithmTool { get; set; }

        /// <summary>
        /// 算法工具画布绘制的元素列表
        /// </summary>
        public CanvasToolInfo[] CanvasToolInfos { get; set; }
    }
}
