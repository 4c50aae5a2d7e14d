/*
 * Measures the distance from the midpoint of two grasped image points to a line fitted inside a
 * third region. A static constructor builds the input and output property tables once, and every
 * instance shares them. DoRun grasps the points from canvas tools 0 and 1 and averages them. It
 * then fits a line in canvas tool 2, using either the smart or the standard grasp routine as an
 * input flag selects. It writes the midpoint, line endpoints, distance and foot point to Outputs
 * and queues shapes for rendering, and any failed grasp or fit returns early with an unsuccessful
 * result.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("d1a0b67a-d155-4ffe-a485-6d202f4bf00e")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4CrossCenter2Line",
        "两点中心到直线距离",
        "检测两点中心点到直线的距离", 999, true)]
    public class Distance4CrossCenter2Line : AbstractAlgorithmCanvasTool
    {
        /// <summary>
        /// Shared by all instances and filled only in the static constructor.
        /// </summary>
        static readonly InputProperty[] InputList;
        static readonly OutputProperty[] OutputList;
        static Distance4CrossCenter2Line()
        {
            OutputList = new OutputProperty[]{
            new PhysicalLengthUnitOutputProperty() { Code = "Distance", Name = "距离", Description = "点到直线的距离", ValueType = PropertyValueType.Float, IsJudgeCondition=true },
            new OutputProperty() { Code = "Intersection_X", Name = "中心点坐标X", Description = "中心点坐标X", ValueType = PropertyValueType.Float},
            new OutputProperty() { Code = "Intersection_Y", Name = "中心点坐标Y", Description = "中心点坐标Y", ValueType = PropertyValueType.Float},
            new OutputProperty() { Code = "Line_Point1_X", Name = "直线起点坐标 X", Description = "直线起点坐标 X", ValueType = PropertyValueType.Float},
            new OutputProperty() { Code = "Line_Point1_Y", Name = "直线起点坐标 Y", Description = "直线起点坐标 Y", ValueType = PropertyValueType.Float},
            new OutputProperty() { Code = "Line_Point2_X", Name = "直线终点坐标 X", Description = "直线终点坐标 X", ValueType = PropertyValueType.Float},
            new OutputProperty() { Code = "Line_Point2_Y", Name = "直线终点坐标 Y", Description = "直线终点坐标 Y", ValueType = PropertyValueType.Float},
            new OutputProperty() { Code = "Pedal_X", Name = "垂足坐标 X", Description = "垂足坐标 X", ValueType = PropertyValueType.Float},
            new OutputProperty() { Code = "Pedal_Y", Name = "垂足坐标 Y", Description = "垂足坐标 Y", ValueType = PropertyValueType.Float},
            };
            // Flattens three ROI property groups into one array; Union with an empty array still
            // drops duplicate entries, because Union yields only distinct elements. The keys DoRun
            // reads end in "_2", the same group number passed here for the line ROI.
            InputList = new InputProperty[][]
            {
            GetSmartRoiProperties<GraspPointRoi>(0,1),
            GetSmartRoiProperties<GraspPointRoi>(1,2),
            GetSmartRoiProperties<GraspLineRoi>(2)
            }.SelectMany(array => array).Union(new InputProperty[] { }).ToArray();
        }

        public override InputProperty[] GetInputProperties() => InputList;

        public override OutputProperty[] GetOutputProperties() => OutputList;

        /// <summary>
        /// Order matters: DoRun grasps points through indices 0 and 1 and casts index 2 to
        /// GraspLineRoi, so reordering or inserting tools breaks the run.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new GraspPointRoi { DisplayName = "点1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint },
            new CanvasToolInfo(new GraspPointRoi { DisplayName = "点2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspPoint },
            new CanvasToolInfo(new GraspLineRoi { DisplayName = "线" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.GraspLine },
        };

        /// <summary>
        /// Runs the whole measurement in one pass and stops at the first failing grasp or fit.
        /// </summary>
        protected override OperationResult DoRun(bool editMode = false)
        {
            // A failed point grasp passes its own message straight through and skips everything
            // after it.
            var result1 = GraspPoint(Image, 0);
            if (!result1.Success) return new() { Success = false, Message = result1.Message };
            PointF point1 = result1.Data.Point;
            var result2 = GraspPoint(Image, 1);
            if (!result2.Success) return new() { Success = false, Message = result2.Message };
            PointF point2 = result2.Data.Point;
            // The midpoint is the plain average, so (10,20) and (30,40) give (20,30).
            PointF pointMid = new PointF((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2);


            // These outputs are written before the line is fitted, so they are already set if the
            // fit later fails.
            Outputs["Intersection_X"].Value = pointMid.X;
            Outputs["Intersection_Y"].Value = pointMid.Y;
            //拟合直线

            var graspLine = CanvasTools[2].AutoRoiData as GraspLineRoi;
            PointF[] linePoints = new PointF[2];
            PointF[] scanPoints = new PointF[Inputs["ScanLineGroup_2"].Value.ParseInt(20)];
            // ParseInt falls back to 20 scan lines when the input is missing or unparsable; the
            // other settings fall back to 0 or false.
            int scanLineGroup = Inputs["ScanLineGroup_2"].Value.ParseInt(20);
            int denoiseWidth = Inputs["DenoiseWidth_2"].Value.ParseInt(0);
            int contrastThreshold = Inputs["ContrastThreshold_2"].Value.ParseInt(0);
            int scanType = Inputs["ScanType_2"].Value.ParseInt(0);
            bool stabilize = Inputs["Stabilize_2"].Value.ParseBool(false);
            int stabilizeWidth = Inputs["StabilizeWidth_2"].Value.ParseInt(0);
            int subpixelDegree = Inputs["SubPixelDegree_2"].Value.ParseInt(0);

            bool succeed = true;

            // The group number builds keys for optional settings; each key is checked first, so a
            // missing property keeps the default instead of throwing.
            int group = 2;
            int ignoreNumber4MeanSquareDeviation = 0;
            string l_ParamKey = $"IgnoreNumber4MeanSquareDeviation_{group}";
            if (InputProperties.Keys.Contains(l_ParamKey))
                ignoreNumber4MeanSquareDeviation = InputProperties[l_ParamKey].Value.ParseInt(0);
            // This flag chooses between the smart grasp and the standard grasp, which take
            // different parameter sets.
            if (Inputs["SmartGraspLine_2"].Value.ParseBool(false))
            {

                float meanSquareDeviation = 1;
                l_ParamKey = $"MeanSquareDeviation_{group}";
                if (InputProperties.ContainsKey(l_ParamKey))
                    meanSquareDeviation = InputProperties[l_ParamKey].Value.ParseFloat(0);
                int threadBorderWidth = 0;
                l_ParamKey = $"ThreadBorderWidth_{group}";
                if (InputProperties.Keys.Contains(l_ParamKey))
                    threadBorderWidth = InputProperties[l_ParamKey].Value.ParseInt(0);
                // The ROI is passed as half width and half height, center and angle, all truncated
                // to int, so a width of 101 becomes 50.
                succeed = EVSArithm.Instance.GraspLineSmart(Image, (int)(graspLine.Width / 2), (int)(graspLine.Height / 2),
                    (int)graspLine.CenterX, (int)graspLine.CenterY, graspLine.Angle, scanLineGroup, scanType, false, 10,
                    subpixelDegree, threadBorderWidth, ignoreNumber4MeanSquareDeviation, out linePoints, out scanPoints, out meanSquareDeviation);
            }
            else
            {
                // IgnoreNumber is read only for the standard routine.
                int ignoreNumber = 0;
                l_ParamKey = $"IgnoreNumber_{group}";
                if (InputProperties.ContainsKey(l_ParamKey))
                    ignoreNumber = InputProperties[l_ParamKey].Value.ParseInt(0);
                succeed = EVSArithm.Instance.GraspLine(Image, (int)(graspLine.Width / 2), (int)(graspLine.Height / 2),
                (int)graspLine.CenterX, (int)graspLine.CenterY, graspLine.Angle,
                scanLineGroup, denoiseWidth, contrastThreshold, scanType, ignoreNumber, stabilize, stabilizeWidth,
                subpixelDegree, ignoreNumber4MeanSquareDeviation, out linePoints, out scanPoints, out float MeanSquareDev);
            }


            // On failure, the library's LastError becomes the result message.
            if (!succeed) return new() { Success = false, Message = EVSArithm.LastError };

            // At least two fitted points are required; only the first two define the line.
            if (linePoints.Length < 2)
            {
                return new() { Success = false, Message = "拟合直线失败" };
            }
            // These store the two fitted points that define the line in the outputs.
            Outputs["Line_Point1_X"].Value = linePoints[0].X;
            Outputs["Line_Point1_Y"].Value = linePoints[0].Y;
            Outputs["Line_Point2_X"].Value = linePoints[1].X;
            Outputs["Line_Point2_Y"].Value = linePoints[1].Y;

            PointF pedalPoint = default;
            // Returns the distance as a double, cast here to float, and gives the foot of the
            // perpendicular through pedalPoint.
            float distance = (float)DistanceUtility.GetDistanceAndPedal4Point2Line(pointMid, linePoints[0], linePoints[1], out pedalPoint);
            Outputs["Distance"].Value = distance;
            Outputs["Pedal_X"].Value = pedalPoint.X;
            Outputs["Pedal_Y"].Value = pedalPoint.Y;

            // Scan points are drawn as small blue dots, and the measured geometry is layered on
            // top of them.
            _outputRoiDatas.AddRange(scanPoints.Select(point => new RenderPoint(point) { Radius = 2, Color = Color.RoyalBlue }));
            _outputRoiDatas.Add(new RenderPoint(point1));
            _outputRoiDatas.Add(new RenderPoint(point2));
            _outputRoiDatas.Add(new RenderLine(point1, point2) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(pointMid));
            _outputRoiDatas.Add(new RenderLine(linePoints[0], linePoints[1]) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderPoint(pedalPoint));
            // Segments from each line endpoint to the foot show where the foot lies relative to
            // the fitted segment.
            _outputRoiDatas.Add(new RenderLine(linePoints[0], pedalPoint) { StrokeWidth = 2 });
            _outputRoiDatas.Add(new RenderLine(linePoints[1], pedalPoint) { StrokeWidth = 2 });
            // This segment is the measured distance itself.
            _outputRoiDatas.Add(new RenderLine(pointMid, pedalPoint) { StrokeWidth = 2 });

            // Success is reported only after all outputs and render shapes are set.
            return new() { Success = true };
        }
    }

}
