/*
 * Finds edges along a circular track inside a sector ROI drawn on the canvas and reports each
 * edge's angle and point. A static constructor builds the input and output property lists once,
 * and every instance shares them. DoRun reads the sector and the scan settings, narrows the sector
 * to a track at most 10 pixels wide, and calls the native circle edge detector. It then joins the
 * returned angles and points into delimiter-separated strings, writes the Count, Angles and Points
 * outputs, and adds a render point for each edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    [JsonSerializeFlag("3fdc659b-126b-489d-a159-d588d86db8dd")]
    [AlgorithmTool("PositionAngle", "Edge2Circumference", "圆环方向的边缘", "检测范围内的边缘（圆环方向），并输出其角度。该工具适用于检测对象物圆环上的边缘角度", 999, true)]
    public class Edge2Circumference : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Shared by all instances and returned as-is by GetInputProperties, so callers get the
        /// same array each time.
        /// </summary>
        private static readonly InputProperty[] InputList;
        private static readonly OutputProperty[] OutputList;

        static Edge2Circumference()
        {
            OutputList = new OutputProperty[] {
                new OutputProperty {
                    Code = "Count",
                    Name = "边缘数",
                    Description = "边缘数",
                    ValueType = PropertyValueType.Int,
                    IsJudgeCondition=true
                },
                new OutputProperty {
                    Code = "Angles",
                    Name = "边缘角度",
                    Description="边缘角度，用,号分隔",
                    ValueType = PropertyValueType.String
                },
                new OutputProperty {
                    Code = "Points",
                    Name = "边缘点坐标",
                    Description="边缘点坐标，用,号分隔",
                    ValueType = PropertyValueType.String
                }
            };
            
            // The leading group is empty and adds nothing, so the list holds only the entries
            // given to Union, in their order.
            InputList = new[] {
                new InputProperty[]{}
            }.SelectMany(array => array).Union(new[]
                {
                    new InputProperty 
                    {
                        // The enum values 1, -1 and 0 are passed unchanged to the detector as its
                        // scan type.
                        Code = "ScanType",
                        Name = "检测方式",
                        Description = "检测方式，从暗到明还是从明到暗",
                        ValueType = PropertyValueType.Enum,
                        EnumItems = new EnumItem[]
                        {
                            new EnumItem { Name = "暗到明", Value = 1 },
                            new EnumItem { Name = "明到暗", Value = -1 },
                            new EnumItem { Name = "不区别", Value = 0 }
                        },
                        DefaultValue = 0
                    },
                    new InputProperty
                    {
                        Code = "ContrastThreshold",
                        Name = "浓淡差",
                        Description = "目标与周围的最小浓淡差",
                        ValueType = PropertyValueType.Int,
                        DefaultValue = 30,
                        MinValue = 0,
                        MaxValue = int.MaxValue
                        
                    },
                    new InputProperty
                    {
                        Code = "DenoiseWidth",
                        Name = "去噪宽度",
                        ValueType = PropertyValueType.Int,
                        Description = "去噪宽度",
                        DefaultValue = 5,
                        MinValue = 1,
                        MaxValue = 999
                    },
                    new InputProperty
                    {
                        Code = "Delimiter",
                        Name = "分割符",
                        Description = "多个条码之间的分割符",
                        ValueType = PropertyValueType.String,
                        DefaultValue = ","
                    }
                }).ToArray();

        }
        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// Each new instance starts with a single sector ROI, and DoRun reads only index 0.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new SetSectorRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Sector } };

        protected override OperationResult DoRun(bool editMode = false)
        {
            if (InputProperties["Delimiter"].Value.ToString().Length==0)
            {
                return new OperationResult
                {
                    Success = false,
                    Message = "请输入分割符"
                };
            }


            // The first canvas tool is expected to hold a SetSectorRoi; any other ROI type gives
            // null here.
            SetSectorRoi roiData = CanvasTools[0].AutoRoiData as SetSectorRoi;


            int constrastThreshold = InputProperties["ContrastThreshold"].Value.ParseInt();
            int scanType = InputProperties["ScanType"].Value.ParseInt();
            int denoiseWidth = InputProperties["DenoiseWidth"].Value.ParseInt();

            float[] edgeAngles = new float[] { };
            Point[] edgePoints = new Point[] { };
            // The track is the sector's radial span capped at 10 and centred on the mid radius.
            // For example, inner 40 and outer 70 give a width of 10 and a radius of 55, so the
            // band is 50 to 60. Inner 40 and outer 46 keep width 6 and radius 43, giving the full
            // 40 to 46.
            float trackWidth = roiData.OuterRadius - roiData.InnerRadius;
            trackWidth = trackWidth > 10 ? 10 : trackWidth;
            float trackRadius = (roiData.InnerRadius + roiData.OuterRadius) / 2;

            // The centre is truncated to int. The angle and point arrays start empty and are
            // replaced through ref; on a false return the native error text becomes the message.
            if (!EVSArithm.Instance.detectEdgePositionCircle(Image, new Point((int)roiData.CenterX, (int)roiData.CenterY), trackRadius - trackWidth / 2, trackRadius + trackWidth / 2, roiData.StartAngle,roiData.EndAngle,scanType, constrastThreshold, denoiseWidth,ref edgeAngles ,ref edgePoints))
            {
                return new OperationResult
                {
                    Success = false,
                    Message = EVSArithm.LastError
                };
            }

            // Only the first character of the delimiter is used, so a longer entry such as ";;"
            // acts as ";".
            char delimiter = InputProperties["Delimiter"].Value.ToString()[0];

            StringBuilder angles = new StringBuilder();

            foreach (float angle in edgeAngles)
            {
                // Each angle is written with two decimals and followed by the delimiter. TrimEnd
                // then drops the trailing one, so 12.5 and 90 give "12.50,90.00".
                angles.Append($"{angle.ToString("F2")}{delimiter}");
            }
            string strAngles = angles.ToString().TrimEnd(delimiter);

            StringBuilder points = new StringBuilder();

            foreach (Point p in edgePoints)
            {
                // The points form one flat x,y,x,y sequence, so (10,20) and (30,40) with ',' give
                // "10,20,30,40" once trimmed.
                points.Append(string.Format("{0}{1}{2}{3}", p.X, delimiter, p.Y, delimiter));
            }
            string strPoints = points.ToString().TrimEnd(delimiter);

      

            // The count comes from the angle array, not the point array.
            OutputProperties["Count"].Value = edgeAngles.Length;
            OutputProperties["Angles"].Value = strAngles;
            OutputProperties["Points"].Value = strPoints;

            _outputRoiDatas.AddRange(edgePoints.Select(point => new RenderPoint(point)));

            return new OperationResult { Success = true};
        }

    }
}
