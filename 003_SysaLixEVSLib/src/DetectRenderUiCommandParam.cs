/*
 * Value type describing one judge-or-render command for a CCD station: its sequence, configuration
 * index, NG flag, a creation timestamp, and the running counts from which the yield is derived.
 */
using System;

namespace SysaLix.EVSLib
{
    /// <summary>
    /// 结果路由命令
    /// </summary>
    public struct DetectRenderUiCommandParam
    {
        /// <summary>
        /// 命令序
        /// </summary>
        public long Sequence { get; set; }


        /// <summary>
        /// CCD工位序号
        /// </summary>
        public int CcdIndex { get; set; }

        /// <summary>
        /// 使用的拍照配置序号
        /// </summary>
        public int CcdConfigIndex { get; set; }

        /// <summary>
        /// 命令模式：判定或渲染
        /// </summary>
        public DetectRenderUiCommand Mode { get; set; }

        /// <summary>
        /// 是否是NG
        /// </summary>
        public bool IsNG { get; set; }

        /// <summary>
        /// 获取结果渲染命令创建时的时钟计数。
        /// </summary>
        public int Ticks { get; }

        #region 统计参数
        /// <summary>
        /// 相机检测图像数量
        /// </summary>
        public int CCDImages2Detect { get; set; }
        public int MaxImages2Detect { get; set; }

        /// <summary>
        /// 当前CCD统计总数
        /// </summary>
        public long Total { get; set; }

        /// <summary>
        /// NG总数
        /// </summary>
        public long NgCount { get; set; }

        /// <summary>
        /// 良率
        /// </summary>
        public double Yield
        {
            get
            {
                // A zero total returns 1.0 instead of dividing by zero, so a station with no
                // counts reads as fully good.
                if (Total != 0)
                {
                    // Multiplying by 1.0 forces floating-point division. For example, Total 200
                    // and NgCount 5 give 195/200 = 0.975, whereas integer division of the longs
                    // would give 0.
                    return (Total - NgCount) * 1.0 / Total;
                }
                else
                {
                    return 1.0;
                }
            }
        }
        #endregion

        public DetectRenderUiCommandParam(long sequence, int index, int ccdConfigIndex, bool isNg, DetectRenderUiCommand mode, int ccdImages2Detect, int maxImages2Detect, long total = 0, long ngCount = 0)
        {
            Sequence = sequence;
            CcdIndex = index;
            CcdConfigIndex = ccdConfigIndex;
            Mode = mode;
            IsNG = isNg;
            // Ticks is get-only, so it can only be stamped here, from Environment.TickCount
            // (milliseconds since system start, which wraps as an int); a default-constructed
            // struct leaves it 0.
            Ticks = Environment.TickCount;
            CCDImages2Detect = ccdImages2Detect;
            MaxImages2Detect = maxImages2Detect;
            Total = total;
            NgCount = ngCount;
        }

        public override string ToString()
        {
            // Shows only the sequence and the CCD index, for example "Command:12 CCD3".
            return string.Format("Command:{0} CCD{1}", Sequence, CcdIndex);
        }
    }
}
