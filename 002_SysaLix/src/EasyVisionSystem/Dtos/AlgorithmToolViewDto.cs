/*
 * View model that copies an algorithm tool's identity, icon, verdict, timing and output values for
 * display. The IAlgorithmTool constructor copies these once, when it runs. NgColor is instead
 * computed on every read from the AppSetting singleton, picking the OK or NG color from IsNG.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSLib.Settings;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.EasyVisionSystem.Dtos
{
    /// <summary>
    /// 检测工具控件视图模型
    /// </summary>
    public class AlgorithmToolViewDto
    {
        /// <summary>
        /// Id唯一标识
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 图形
        /// </summary>
        public Image Icon { get; set; }

        /// <summary>
        /// 判定结果颜色
        /// </summary>
        public Color NgColor => !IsNG ? AppSetting.Instance.Color4OK : AppSetting.Instance.Color4NG;

        /// <summary>
        /// 是否NG(根据所有内置判定结果进行判定)
        /// </summary>
        public bool IsNG { get; set; }

        /// <summary>
        /// 耗时结果描述
        /// </summary>
        public string TimeElapsed { get; set; }

        /// <summary>
        /// 输出值集合
        /// </summary>
        public List<AlgorithmToolOutputValueDto> OutputValues { get; set; }

        /// <summary>
        /// 视图数据传输对象
        /// </summary>
        public AlgorithmToolViewDto() { }

        /// <summary>
        /// 视图数据传输对象
        /// </summary>
        /// <param name="algorithm">预绑定的算法工具</param>
        public AlgorithmToolViewDto(IAlgorithmTool algorithm)
        {
            // Prefixing "T" turns an Id of 5 into "T5".
            Id = $"T{algorithm.Id}";
            Code = algorithm.Code;
            Name = algorithm.Name;
            Icon = algorithm.ThumbIcon;
            IsNG = algorithm.IsNg;
            // Formatted as text: a value of 12 becomes "12ms".
            TimeElapsed = $"{algorithm.TimeElapsed}ms";
            // One AlgorithmToolOutputValueDto per entry, in the order OutputProperties.Values
            // enumerates; an empty collection gives an empty list.
            OutputValues = new List<AlgorithmToolOutputValueDto>(
                from x in algorithm.OutputProperties.Values
                select new AlgorithmToolOutputValueDto(x));
        }
    }
}
