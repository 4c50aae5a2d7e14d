/*
 * Measures how far an edge in a rectangular ROI tilts from the horizontal by finding it twice,
 * once in a strip at each end of the ROI, and joining the two results. The static constructor
 * builds the input and output descriptors once per type, and GetInputProperties and
 * GetOutputProperties return those same arrays. DoRun reads the scan direction to place the head
 * and tail strips and runs EVSArithm GraspLine in each strip. It takes the midpoint of each pair
 * of returned points, reports the absolute atan2 angle between the two midpoints as Angle, and
 * queues render shapes in _outputRoiDatas. If either grasp fails, the run ends with
 * EVSArithm.LastError as the message.
 */
using SysaLix.EVSCore.Arithmetic;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using EVSArithmCaller;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    /// <summary>
    /// 从检测到的2个边缘检测倾斜角度
    /// </summary>
    [AlgorithmTool("PositionAngle", "EdgeSlopeByHeadTail", "边缘的倾斜（首尾倾斜）", "从检测到的2个边缘检测倾斜角度", 999, true), JsonSerializeFlag("4a112de0-9f44-4192-b604-edf371f13862")]
    public class EdgeSlopeByHeadTail : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Built once in the static constructor and returned by GetInputProperties, so every
        /// instance shares the same descriptor objects.
        /// </summary>
        private static readonly InputProperty[] InputList;

        /// <summary>
        /// Holds the single Angle output and is shared by all instances, like InputList.
        /// </summary>
        private static readonly OutputProperty[] OutputList;

        #region 初始化处理
        static EdgeSlopeByHeadTail()
        {
            OutputList = new OutputProperty[]
            {
                new OutputProperty()
                {
                    // DoRun writes the absolute value of an atan2 angle here, so the value lies
                    // between 0 and 180 degrees.
                    Code = "Angle",
                    Name = "与水平线夹角",
                    Description = "与水平线夹角",
                    ValueType = PropertyValueType.Float,
                    IsJudgeCondition = true
                }
            };
            var inputs = new InputProperty[]
            {
                new InputProperty()
                {
                    // DoRun casts the chosen Value to ScanDirection. The direction decides which
                    // ROI sides hold the head and tail strips and which lineDirection is passed to
                    // both GraspLine calls.
                    Code = "ScanDirection",
                    Name = "检测方向",
                    Description = "检测方向",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new EnumItem[]
                    {
                        new EnumItem()
                        {
                            Name = "从上往下",
                            Value = (int)ScanDirection.TopToBottom
                        },
                        new EnumItem()
                        {
                            Name = "从下往上",
                            Value = (int)ScanDirection.BottomToTop
                        },
                        new EnumItem()
                        {
                            Name = "从左往右",
                            Value = (int)ScanDirection.LeftToRight
                        },
                        new EnumItem()
                        {
                            Name = "从右往左",
                            Value = (int)ScanDirection.RightToLeft
                        }
                    },
                    DefaultValue = (int)ScanDirection.LeftToRight
                },
                new InputProperty()
                {
                    Group = "首部信息",
                    Code = "SampleWidth_Head",
                    Name = "采样宽度",
                    Description = "首部采样宽度",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 20,
                    MinValue = 10,
                    MaxValue = int.MaxValue
                },
                new InputProperty()
                {
                    Group = "首部信息",
                    Code = "ScanType_Head",
                    Name = "检测方式",
                    Description = "检测方式",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new EnumItem[]
                    {
                        new EnumItem()
                        {
                            // The head's chosen value (1, -1 or 0) is passed unchanged to
                            // GraspLine as its edge type argument.
                            Name = "暗到明",
                            Value = 1
                        },
                        new EnumItem()
                        {
                            Name = "明到暗",
                            Value = -1
                        },
                        new EnumItem()
                        {
                            Name = "不区别",
                            Value = 0
                        }
                    },
                    DefaultValue = 0
                },
                new InputProperty()
                {
                    Group = "首部信息",
                    Code = "Contrast_Head",
                    Name = "浓淡差",
                    ValueType = PropertyValueType.Int,
                    Description = "边缘处的像素与周围的最小浓淡差",
                    DefaultValue = 30,
                    MinValue = 1,
                    MaxValue = 255
                },
                new InputProperty()
                {
                    Group = "尾部信息",
                    Code = "SampleWidth_Tail",
                    Name = "采样宽度",
                    Description = "尾部采样宽度",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 20,
                    MinValue = 10,
                    MaxValue = int.MaxValue
                },
                new InputProperty()
                {
                    Group = "尾部信息",
                    Code = "ScanType_Tail",
                    Name = "检测方式",
                    Description = "检测方式",
                    ValueType = PropertyValueType.Enum,
                    EnumItems = new EnumItem[]
                    {
                        new EnumItem()
                        {
                            // The tail's chosen value goes to the tail GraspLine call in the same
                            // way, independent of the head setting.
                            Name = "暗到明",
                            Value = 1
                        },
                        new EnumItem()
                        {
                            Name = "明到暗",
                            Value = -1
                        },
                        new EnumItem()
                        {
                            Name = "不区别",
                            Value = 0
                        }
                    },
                    DefaultValue = 0
                },
                new InputProperty()
                {
                    Group = "尾部信息",
                    Code = "Contrast_Tail",
                    Name = "浓淡差",
                    ValueType = PropertyValueType.Int,
                    Description = "边缘处的像素与周围的最小浓淡差",
                    DefaultValue = 30,
                    MinValue = 1,
                    MaxValue = 255
                }
            };
            // Flattening an array that holds only one empty array yields nothing, so InputList
            // ends up as the entries of inputs, with Union dropping any repeats under the type's
            // default equality.
            InputList = (from array in new InputProperty[][]
            {
                new InputProperty[] { }
            }
            from array2 in array
            select array2).Union(inputs).ToArray();
        }
        #endregion

        /// <summary>
        /// 获取输入属性
        /// </summary>
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        /// <summary>
        /// 获取输出属性
        /// </summary>
        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// 画布工具信息
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        /// <summary>
        /// 执行操作
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // The ROI is the AutoRoiData of the first canvas tool, read as a SetRectRoi; its
            // Rectangle, centre and size place both strips.
            var roi = CanvasTools[0].AutoRoiData as SetRectRoi;
            // 首尾宽度
            var headWidth = InputProperties["SampleWidth_Head"].Value.ParseInt();
            var tailWidth = InputProperties["SampleWidth_Tail"].Value.ParseInt();
            // ROI内检测参数
            int headRoiLength = 0;
            // 直线幅宽
            int headScanWidth = 0;
            // 采样个数
            int headSampleCount = 0;
            // 直线间隔
            int headScanDistance = 0;
            // 直线扫描起始X坐标
            int headX = 0;
            // 直线扫描起始Y坐标
            int headY = 0;
            // 直线扫描终点X坐标
            int headEndX = 0;
            // 直线扫描终点Y坐标
            int headEndY = 0;
            // 直线方向
            var direction = InputProperties["ScanDirection"].Value.ParseInt();
            // 计算得出线方向
            float lineDirection = 0;
            // Vertical scans put the head strip at the ROI's left edge and the tail strip at its
            // right edge, both at the centre height. Horizontal scans put them at the top and
            // bottom edges, on the centre column. Each strip centre lies half its width in from
            // its edge: with Left 100, Right 300 and both widths 20, headX is 110 and headEndX is
            // 290. A direction value outside the four cases leaves all of these at zero.
            switch ((ScanDirection)direction)
            {
                case ScanDirection.TopToBottom:
                    headRoiLength = (int)roi.Height;
                    headSampleCount = (int)roi.Height;
                    headScanWidth = headWidth;
                    // headScanDistance and headSampleCount carry the tail strip's width and the
                    // ROI length into the tail GraspLine call.
                    headScanDistance = tailWidth;
                    headX = (int)roi.Rectangle.Left + headWidth / 2;
                    headY = (int)roi.CenterY;
                    headEndX = (int)roi.Rectangle.Right - tailWidth / 2;
                    headEndY = (int)roi.CenterY;
                    // lineDirection is 90 or 270 for the vertical scans and 0 or 180 for the
                    // horizontal ones, and both GraspLine calls use it.
                    lineDirection = 90.0f;
                    break;
                case ScanDirection.BottomToTop:
                    headRoiLength = (int)roi.Height;
                    headSampleCount = (int)roi.Height;
                    headScanWidth = headWidth;
                    headScanDistance = tailWidth;
                    headX = (int)roi.Rectangle.Left + headWidth / 2;
                    headY = (int)roi.CenterY;
                    headEndX = (int)roi.Rectangle.Right - tailWidth / 2;
                    headEndY = (int)roi.CenterY;
                    lineDirection = 270.0f;
                    break;
                case ScanDirection.LeftToRight:
                    headRoiLength = (int)roi.Width;
                    headSampleCount = (int)roi.Width;
                    headScanWidth = headWidth;
                    headScanDistance = tailWidth;
                    headX = (int)roi.CenterX;
                    headY = (int)roi.Rectangle.Top + headWidth / 2;
                    headEndX = (int)roi.CenterX;
                    headEndY = (int)roi.Rectangle.Bottom - tailWidth / 2;
                    lineDirection = 0;
                    break;
                case ScanDirection.RightToLeft:
                    headRoiLength = (int)roi.Width;
                    headSampleCount = (int)roi.Width;
                    headScanWidth = headWidth;
                    headScanDistance = tailWidth;
                    headX = (int)roi.CenterX;
                    headY = (int)roi.Rectangle.Top + headWidth / 2;
                    headEndX = (int)roi.CenterX;
                    headEndY = (int)roi.Rectangle.Bottom - tailWidth / 2;
                    lineDirection = 180;
                    break;
            }
            // 首部处边缘检测
            PointF[] headRet = new PointF[2];
            PointF[] headSurplus = null;
            // A third of the strip width, raised to at least 5. For example, a width of 20 gives
            // 6, and a width of 12 gives 4, which is raised to 5.
            var headHalfDistance = headWidth / 3;
            headHalfDistance = headHalfDistance > 5 ? headHalfDistance : 5;
            int headType = InputProperties["ScanType_Head"].Value.ParseInt();
            int headContrast = InputProperties["Contrast_Head"].Value.ParseInt();
           
            float headDevia = 0;//未使用
            // Runs the head grasp around (headX, headY), given half the ROI length and half the
            // head width. headRet is read as two points, and headSurplus holds the edge points
            // that are drawn in edit mode.
            if (!EVSArithm.Instance.GraspLine(Image, headRoiLength / 2, headScanWidth / 2, headX, headY, lineDirection, headHalfDistance, 5, headContrast, headType, 0, false, 10, 0, 0, ref headRet, ref headSurplus, ref headDevia))
            {
                return new OperationResult
                {
                    Success = false,
                    Message = EVSArithm.LastError
                };
            }
            // 尾部处边缘检测
            PointF[] tailRet = new PointF[2];
            PointF[] tailSurplus = null;
            // The tail uses the same third-of-width rule with the same minimum of 5, based on
            // tailWidth.
            var tailHalfDistance = tailWidth / 3;
            tailHalfDistance = tailHalfDistance > 5 ? tailHalfDistance : 5;
            int tailType = InputProperties["ScanType_Tail"].Value.ParseInt();
            int tailContrast = InputProperties["Contrast_Tail"].Value.ParseInt();
            int tailIgnorePointNo = 0;
            // IgnoreNumber is not among the declared inputs, so it is read only when
            // InputProperties holds that key; otherwise 0 is passed, as in the head call.
            string TailIgnorePointNo = "IgnoreNumber";
            if (InputProperties.ContainsKey(TailIgnorePointNo))
            {
                tailIgnorePointNo = InputProperties[TailIgnorePointNo].Value.ParseInt();
            }
            float tailDevia = 0;
            // Runs the tail grasp around (headEndX, headEndY) with the same line direction, using
            // the tail's width, contrast and type.
            if (!EVSArithm.Instance.GraspLine(Image, headSampleCount / 2, headScanDistance / 2, headEndX, headEndY, lineDirection, tailHalfDistance, 5, tailContrast, tailType, tailIgnorePointNo, false, 10, 0, 0, ref tailRet, ref tailSurplus, ref tailDevia))
            {
                return new OperationResult
                {
                    Success = false,
                    Message = EVSArithm.LastError
                };
            }

            // Each strip's result is reduced to the midpoint of its two returned points, and the
            // angle is taken from the head midpoint to the tail midpoint.
            PointF point1 = new PointF((headRet[0].X + headRet[1].X) / 2, (headRet[0].Y + headRet[1].Y) / 2);
            PointF point2 = new PointF((tailRet[0].X + tailRet[1].X) / 2, (tailRet[0].Y + tailRet[1].Y) / 2);
            // Example: point1 (110, 150) and point2 (290, 160) give atan2(10, 180), about 3.18
            // degrees. Had point2 been at Y 140, the signed angle would be about -3.18, and Angle
            // would still be 3.18. For a horizontal scan the midpoints sit one above the other, so
            // the angle is near 90.
            float angle = (float)((Math.Atan2(point2.Y - point1.Y, point2.X - point1.X) * 180.0) / Math.PI);
            OutputProperties["Angle"].Value = Math.Abs(angle);

            // Draws a line at the inner boundary of each strip, headWidth in from the head side
            // and tailWidth in from the tail side, spanning the full ROI.
            switch ((ScanDirection)direction)
            {
                case ScanDirection.TopToBottom:
                case ScanDirection.BottomToTop:
                    // ROI
                    _outputRoiDatas.Add(new RenderLine(new PointF(roi.Rectangle.X + headWidth, roi.Rectangle.Y), new PointF(roi.Rectangle.X + headWidth, roi.Rectangle.Bottom)));
                    _outputRoiDatas.Add(new RenderLine(new PointF(roi.Rectangle.Right - tailWidth, roi.Rectangle.Y), new PointF(roi.Rectangle.Right - tailWidth, roi.Rectangle.Bottom)));
                    break;
                default:
                    // ROI
                    _outputRoiDatas.Add(new RenderLine(new PointF(roi.Rectangle.X, roi.Rectangle.Y + headWidth), new PointF(roi.Rectangle.X + roi.Rectangle.Width, roi.Rectangle.Y + headWidth)));
                    _outputRoiDatas.Add(new RenderLine(new PointF(roi.Rectangle.X, roi.Rectangle.Bottom - tailWidth), new PointF(roi.Rectangle.X + roi.Rectangle.Width, roi.Rectangle.Bottom - tailWidth)));
                    break;
            }

            // 绘制
            if (editMode)
            {
                // 边缘点
                _outputRoiDatas.AddRange(headSurplus.Select((p) =>
                {
                    // In edit mode only, the edge points from both grasps are drawn as RoyalBlue
                    // dots of radius 2, along with the two points each grasp returned.
                    var point = new RenderPoint(p)
                    {

                        Radius = 2
                    };
                    point.Color = Color.RoyalBlue;
                    return point;
                }));

                // 边缘点
                _outputRoiDatas.AddRange(tailSurplus.Select((p) =>
                {
                    var point = new RenderPoint(p)
                    {

                        Radius = 2
                    };
                    point.Color = Color.RoyalBlue;
                    return point;
                }));
                
                // These four grasp result points are drawn with RenderPoint defaults, unlike the
                // blue edge dots.
                _outputRoiDatas.Add(new RenderPoint(headRet[0]));
                _outputRoiDatas.Add(new RenderPoint(headRet[1]));
                _outputRoiDatas.Add(new RenderPoint(tailRet[0]));
                _outputRoiDatas.Add(new RenderPoint(tailRet[1]));
            }

            // The two midpoints and the line between them are drawn in every run.
            _outputRoiDatas.Add(new RenderPoint(point1));
            _outputRoiDatas.Add(new RenderPoint(point2));
            _outputRoiDatas.Add(new RenderLine(point1, point2));

            //两点中心点中心的扇形
            float BeginDegree = 0;
            // The sector uses the signed angle, not the absolute value stored in Angle, so it
            // opens from 0 towards the measured line on whichever side that line lies.
            float EndDegree = BeginDegree + angle;
            // A quarter of the distance between the midpoints, truncated to an int before
            // dividing. For example, a distance of 180.3 gives 180 / 4 = 45, so the sector is
            // passed 90, 90, then 45 and 45.
            int MinDistance = (int)(DistanceUtility.GetDistance4Point2Point(point1, point2)) / 4;
            _outputRoiDatas.Add(new RenderSector(point1, MinDistance * 2, MinDistance * 2, BeginDegree, EndDegree, MinDistance, MinDistance));
            // Draws a horizontal reference line from point1 to the image's right edge, the side
            // the angle is measured from.
            _outputRoiDatas.Add(new RenderLine(point1, new PointF(Image.Width, point1.Y)));
            return new OperationResult
            {
                Success = true
            };
        }
    }
}
