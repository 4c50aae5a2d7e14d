/*
 * Finds a border inside the active rectangular region with the native `detectAreaWithBorder` call
 * and reports the area it encloses. It also reports the width and height of the border points'
 * bounding box. Scan direction, edge contrast threshold and denoise width come from the inputs and
 * are passed straight to the native call. When more than two border points come back, the tool
 * writes the outputs and draws the points and their bounding rectangle; otherwise it draws only
 * the search region.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Stain_Flaw
{
    #region 检测边界区域 -1331
    /// <summary>
    /// 边界区域面积检测工具
    /// </summary>
    [JsonSerializeFlag("e2d2d66e-5838-4c16-95cf-c867d5858954")]
    [AlgorithmTool("StainFlaw", "DetectAreaWithBoard", "边界区域面积", "通过查找图像中的边界，检测边界内的面积")]
    public class DetectAreaWithBoard : AbstractAlgorithmCanvasTool
    {
        #region InputOutput

        /// <summary>
        /// DoRun reads the search region from the active entry's AutoRoiData.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = GetRoiToolInfos();

        /// <summary>
        /// The empty inner query adds nothing, so the list is exactly the three properties passed
        /// to Union.
        /// </summary>
        private static readonly InputProperty[] InputList =
          (from array in new[]
               {
                    new InputProperty[]
                    {


                   }
               }
               from item in array // The collection item
               select item)
               .Union(
                   new[]
                   {
                      new InputProperty
                      {
                        // The enum values 1, -1 and 0 reach the native call as the int scanType.
                        // The default expression takes element 0 of the range 0..2, which is 0,
                        // the value of the third item.
                        Code = "ScanType",
                        Name = "检测方式",
                        Description = "从矩形外面往矩形里面检测的方式",

                        ValueType = PropertyValueType.Enum,
                        EnumItems = new EnumItem[]
                        {
                            new EnumItem
                            {
                                Name = "暗到明",
                                Value = 1
                            },
                            new EnumItem
                            {
                                Name = "明到暗",
                                Value = -1
                            },
                            new EnumItem
                            {
                                Name = "不区别",
                                Value = 0
                            },
                        },
                        DefaultValue = Enumerable.ToList(Enumerable.Range(0, 3))[0]
                        },
                        new InputProperty
                            {
                                Code = "Threshold",
                                Name = "边界浓淡差",
                                Description = "边界两边像素灰度值的差大于此值，边界才会被检测出来" ,
                                ValueType = PropertyValueType.Integer,
                                DefaultValue = 20,
                                MinValue = 0,
                                MaxValue = 255
                            },
                        new InputProperty
                        {
                            Code = "DenoiseWidth",
                                Name = "去噪宽度",
                                Description = "屏蔽边界上干扰点的影响，此值越大，越能屏蔽干扰点",
                                ValueType = PropertyValueType.Integer,
                                DefaultValue = 5,
                                MinValue = 1,
                                MaxValue = 999,
                                IsAdvanced=true
                        }
                    })
        .ToArray();

        /// <summary>
        /// All three outputs are written only when more than two border points are returned.
        /// </summary>
        private static readonly OutputProperty[] OutputList = new[] {
                    new PhysicalAreaUnitOutputProperty
                    {
                        Code = "AreaSize",
                        Name = "面积",
                        Description = "面积",
                        ValueType=PropertyValueType.Double,
                        IsJudgeCondition=true
                    },
                       new PhysicalLengthUnitOutputProperty
                    {
                        Code = "AreaWidth",
                        Name = "面积宽度",
                        Description = "面积宽度",
                        ValueType=PropertyValueType.Double,
                        IsJudgeCondition=true
                    },
                          new PhysicalLengthUnitOutputProperty
                    {
                        Code = "AreaHeight",
                        Name = "面积高度",
                        Description = "面积高度",
                        ValueType=PropertyValueType.Double,
                        IsJudgeCondition=true
                    }
                };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        #endregion InputOutput

        protected override OperationResult DoRun(bool editMode = false)
        {
            try
            {
                var data = CanvasTools.FirstOrDefault(x => x.IsActived)?.AutoRoiData;

                if (data == null)
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = "搜索区域为空"
                    };
                }


                // Yields 1, -1 or 0, matching the ScanType enum item values.
                int scanType = InputProperties["ScanType"].Value.ParseInt();


                int threshold = InputProperties["Threshold"].Value.ParseInt();
                int denoiseWidth = InputProperties["DenoiseWidth"].Value.ParseInt();

                // Rectangle.Round rounds each coordinate and size of the region to whole pixels,
                // for example 10.6 to 11. The area comes back from the native call; it is not
                // computed from the points.
                if (!EVSArithmCaller.EVSArithm.Instance.detectAreaWithBorder(Image, System.Drawing.Rectangle.Round(data.Rectangle), scanType, threshold, denoiseWidth, out System.Drawing.PointF[] points, out int area))
                {
                    return new OperationResult
                    {
                        Success = false,
                        Message = EVSArithmCaller.EVSArithm.LastError
                    };
                }

                // Fewer than three points cannot enclose an area, so the outputs are not assigned
                // and only the region is drawn.
                if (points.Length > 2)
                {
                    // These selections are lazy, so each Min and Max call below enumerates the
                    // points array again.
                    var xs = points.Select(x => x.X);
                    var ys = points.Select(x => x.Y);

                    // The spans are truncated to int. For example, x values from 10.2 to 45.9 give
                    // a span of 35.7, stored as width 35.
                    int areawidth = (int)(xs.Max() - xs.Min());
                    int areaheight = (int)(ys.Max() - ys.Min());

                    OutputProperties["AreaSize"].Value = area;
                    OutputProperties["AreaWidth"].Value = areawidth;
                    OutputProperties["AreaHeight"].Value = areaheight;

                    // Every border point is drawn as a dot of radius 2.
                    _outputRoiDatas.AddRange(points.Select(x => new RenderPoint(x) { Radius = 2 }));

                    // The rectangle is centred on the midpoint of the unrounded extremes, (10.2 +
                    // 45.9) / 2 = 28.05 in the example, but uses the truncated width and height.
                    _outputRoiDatas.Add(new RenderRectangle(new System.Drawing.PointF((xs.Min() + xs.Max()) / 2, (ys.Min() + ys.Max()) / 2), areawidth, areaheight));
                }
                else
                {
                    // The fallback draws the search region 4 pixels smaller in each dimension on
                    // the same centre.
                    _outputRoiDatas.Add(new RenderRectangle(data.CenterX, data.CenterY, data.Width - 4, data.Height - 4));
                }




                return new OperationResult
                {
                    Success = true,
                    Code = "0",
                    Message = "SUCCESS"
                };
            }
            catch (Exception ex)
            {
                // Any exception, such as an input that fails to parse, ends the run as failure
                // code "99" with the exception message.
                return new OperationResult
                {
                    Success = false,
                    Code = "99",
                    Message = "Error:" + ex.Message
                };
            }
        }

        public override bool CanChangeRoi { get; } = true;

        public override bool SupportMaskRoi { get; } = true;
    }
    #endregion
}
