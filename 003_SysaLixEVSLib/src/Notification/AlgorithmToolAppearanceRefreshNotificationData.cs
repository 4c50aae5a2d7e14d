/*
 * Notification payloads for one detection event, each carrying a camera index, a sequence number,
 * the algorithm tools involved and an NG flag. An abstract base holds the shared properties and
 * constructors. Each empty subclass only marks the kind of event: ROI detection, result refresh,
 * redraw, process-flow result refresh or result clear. Receivers can therefore tell events apart
 * by type alone.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Notification;
using System.Collections.Concurrent;

namespace SysaLix.EVSLib.Notification
{
    public abstract class BaseAlgorithmToolEventNotificationData : INotificationData
    {
        public long Sequence { get; set; }

        public int CcdIndex { get; set; }
        /// <summary>
        /// 算法进行检测。
        /// </summary>
        public IAlgorithmTool[] AlgorithmTools { get; set; }

        /// <summary>
        /// 是否NG
        /// </summary>
        public bool IsNg { get; set; } = false;
        /// <summary>
        /// None of the subclasses here declares a constructor, so all of them use this one and are
        /// filled in through the property setters.
        /// </summary>
        protected BaseAlgorithmToolEventNotificationData()
        {
        }
        /// <summary>
        /// Stores the array as passed, so calling with no tools gives an empty array, not null.
        /// </summary>
        protected BaseAlgorithmToolEventNotificationData(int ccdIndex, params IAlgorithmTool[] algorithmTools)
        {
            this.CcdIndex = ccdIndex;
            AlgorithmTools = algorithmTools;
        }
        /// <summary>
        /// Chains to the two-argument constructor first and then sets Sequence. Instances built by
        /// the other constructors keep Sequence at 0.
        /// </summary>
        protected BaseAlgorithmToolEventNotificationData(int ccdIndex, long sequence, params IAlgorithmTool[] algorithmTools) 
            :this(ccdIndex,algorithmTools)
        {
            this.Sequence = sequence;
        }

    }
    /// <summary>
    /// 算法进行检测ROI。
    /// </summary>
    public class AlgorithmToolDetectRoiNotificationData : BaseAlgorithmToolEventNotificationData
    {
    }
    /// <summary>
    /// 算法检测完成，刷新结果。
    /// </summary>
    public class AlgorithmToolResultRefreshNotificationData : BaseAlgorithmToolEventNotificationData
    {
    }
    /// <summary>
    /// 算法重绘通知。
    /// </summary>
    public class AlgorithmToolAppearanceRefreshNotificationData : BaseAlgorithmToolEventNotificationData
    {
    }
    /// <summary>
    /// 图像处理流程工具。
    /// </summary>
    public class ImageProcessFlowResultRefreshNotificationData : BaseAlgorithmToolEventNotificationData
    {
    }

    /// <summary>
    /// 算法执行清除结果。
    /// </summary>
    public class AlgorithmToolResultClearNotificationData : BaseAlgorithmToolEventNotificationData
    {
    }
}
