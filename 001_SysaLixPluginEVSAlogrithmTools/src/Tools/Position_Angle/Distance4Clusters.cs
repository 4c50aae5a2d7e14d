/*
 * Finds the barycentre of a blob in each of two rectangular ROIs through the native getBarycenter
 * call, then reports both centres and the distance between them. Each blob has its own colour
 * choice (0 = white, 1 = black) and contrast input, tied to its ROI through RoiToolIndex. The
 * first blob is fully processed and its outputs written before the second is attempted, so a
 * failure on the second still leaves the Center1 values set. The rendered output adds each ROI
 * outline, each centre with positive coordinates, and the line between the centres.
 */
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

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle {
    [JsonSerializeFlag("426655b1-cc8e-408a-843d-6ed108295578")]
    [AlgorithmTool("GeometricMeasurementDistance", "Distance4Clusters", "2重心间距离", "检测2个块状物体，输出它们的重心位置及距离。")]
    public class Distance4Clusters : AbstractAlgorithmCanvasTool {
        /// <summary>
        /// Each blob gets a colour enum and a contrast from 0 to 255, defaulting to 20. The group
        /// name and RoiToolIndex 0 or 1 link these inputs to the matching canvas ROI.
        /// </summary>
        static readonly InputProperty[] InputList = new InputProperty[] {
          new InputProperty()
          {
            Group = "块状物1",
            Code = "DetectionType1",
            Name = "颜色",
            ValueType = PropertyValueType.Enum,
            Description = "在二值化的图像中，选择检测[白]、[黑]中某一色的面积。",
            EnumItems = new EnumItem[]
            {
              new EnumItem()
              {
                Name = "白色",
                Value = 0
              },
              new EnumItem()
              {
                Name = "黑色",
                Value = 1
              }
            },
            DefaultValue = 0,
            RoiToolIndex = (uint) 0
          },
          new InputProperty()
          {
            Group = "块状物1",
            Code = "Contrast1",
            Name = "浓淡差",
            Description = "检测目标与周围背景的浓淡差",
            ValueType = PropertyValueType.Int,
            DefaultValue = 20,
            MinValue = 0,
            MaxValue = 255,
            RoiToolIndex = (uint) 0
          },
          new InputProperty()
          {
            Group = "块状物2",
            Code = "DetectionType2",
            Name = "颜色",
            ValueType = PropertyValueType.Enum,
            Description = "在二值化的图像中，选择检测[白]、[黑]中某一色的面积。",
            EnumItems = new EnumItem[]
            {
              new EnumItem()
              {
                Name = "白色",
                Value = 0
              },
              new EnumItem()
              {
                Name = "黑色",
                Value = 1
              }
            },
            DefaultValue = 0,
            RoiToolIndex = (uint) 1
          },
          new InputProperty()
          {
            Group = "块状物2",
            Code = "Contrast2",
            Name = "浓淡差",
            Description = "检测目标与周围背景的浓淡差",
            ValueType = PropertyValueType.Int,
            DefaultValue = 20,
            MinValue = 0,
            MaxValue = 255,
            RoiToolIndex = (uint) 1
          }
        };
        static readonly OutputProperty[] OutputList = new OutputProperty[] {
          new PhysicalLengthUnitOutputProperty()
          {
            Code = "Distance",
            Name = "距离",
            Description = "点到线距离",
            ValueType = PropertyValueType.Decimal,
            IsJudgeCondition = true,
          },
           new OutputProperty()
          {
            Code = "Center1_X",
            Name = "块状物1中心点坐标X",
            Description = "检测到的模板中心点在整个图像中的坐标Y",
            ValueType = PropertyValueType.Decimal,
            IsJudgeCondition = true,
          },
           new OutputProperty()
          {
            Code = "Center1_Y",
            Name = "块状物1中心点坐标Y",
            Description = "检测到的模板中心点在整个图像中的坐标Y",
            ValueType = PropertyValueType.Decimal,
            IsJudgeCondition = true,
          },
           new OutputProperty()
          {
            Code = "Center2_X",
            Name = "块状物2中心点坐标X",
            Description = "检测到的模板中心点在整个图像中的坐标Y",
            ValueType = PropertyValueType.Decimal,
            IsJudgeCondition = true,
          },
          new OutputProperty()
          {
            Code = "Center2_Y",
            Name = "块状物2中心点坐标Y",
            Description = "检测到的模板中心点在整个图像中的坐标Y",
            ValueType = PropertyValueType.Decimal,
            IsJudgeCondition = true,
          }};
        /// <summary>
        /// The order of this list decides which ROI is blob 1 and which is blob 2 in DoRun.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "块状物1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "块状物2" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Rectangle },
        };
        /// <summary>
        /// With only a getter and no initializer, this property returns false.
        /// </summary>
        public override bool SupportMaskRoi { get; }
        public override InputProperty[] GetInputProperties() => InputList;

        public override OutputProperty[] GetOutputProperties() => OutputList;

        protected override OperationResult DoRun(bool editMode = false) {
            IRoiData roiData = CanvasTools[0].AutoRoiData;
            Point[] roiPoints = roiData.GetRoiPoints(true);
            // Mask regions are collected from all canvas tools, not just this ROI, and the same
            // set is collected again for the second blob.
            Point[][] ngRoiPoints = CanvasTools.GetNgRoiPoints();
            // Enum value 0 means white. An unparsable value falls back to 0 and so also selects
            // white.
            bool isWhite = InputProperties["DetectionType1"].Value.ParseInt(0) == 0;
            int contrast = InputProperties["Contrast1"].Value.ParseInt(0);
            PointF p1 = default(PointF);
            // p1 starts at (0,0) and is filled by ref. On failure the tool returns at once with
            // the library's last error, and no distance is computed.
            if (!EVSArithmCaller.EVSArithm.Instance.getBarycenter(Image, contrast, isWhite, ref p1, roiPoints, ngRoiPoints))
                return new OperationResult() { Success = false, Message = EVSArithmCaller.EVSArithm.LastError };
            OutputProperties["Center1_X"].Value = p1.X;
            OutputProperties["Center1_Y"].Value = p1.Y;

            IOutputRoiData outputRoiData = roiData.GetOutputRoiData();
            // Shrinks the displayed outline by 2 px in each dimension before it joins the rendered
            // output.
            outputRoiData.Width -= 2;
            outputRoiData.Height -= 2;
            _outputRoiDatas.Add(outputRoiData);

            // A centre with X or Y at zero or below, such as the untouched default (0,0), is not
            // drawn as a point.
            if (!(p1.X <= 0) && !(p1.Y <= 0))
                _outputRoiDatas.Add(new RenderPoint(p1));

            IRoiData roiData1 = CanvasTools[1].AutoRoiData;
            Point[] roiPoints1 = roiData1.GetRoiPoints(true);
            // Same mask set as for the first blob, since the whole tool list is queried again.
            Point[][] ngRoiPoints1 = CanvasTools.GetNgRoiPoints();
            bool isWhite1 = InputProperties["DetectionType2"].Value.ParseInt(0) == 0;
            int contrast1 = InputProperties["Contrast2"].Value.ParseInt(0);
            PointF p2 = default(PointF);
            // A failure here returns after Center1_X, Center1_Y and the first ROI's render data
            // are already set.
            if (!EVSArithmCaller.EVSArithm.Instance.getBarycenter(Image, contrast1, isWhite1, ref p2, roiPoints1, ngRoiPoints1))
                return new OperationResult() { Success = false, Message = EVSArithmCaller.EVSArithm.LastError };
            OutputProperties["Center2_X"].Value = p2.X;
            OutputProperties["Center2_Y"].Value = p2.Y;

             // The variable is reused for the second ROI's outline, which gets the same 2 px
             // shrink.
             outputRoiData = roiData1.GetOutputRoiData();
            outputRoiData.Width -= 2;
            outputRoiData.Height -= 2;
            _outputRoiDatas.Add(outputRoiData);

            if (!(p2.X <= 0) && !(p2.Y <= 0))
                _outputRoiDatas.Add(new RenderPoint(p2));

            // The distance is computed from both centres even when one was not drawn because of
            // non-positive coordinates. The line below is drawn between them either way.
            OutputProperties["Distance"].Value = DistanceUtility.GetDistance4Point2Point(p1, p2);
            _outputRoiDatas.Add(new RenderLine(p1, p2) {  StrokeWidth=2});
            // Unlike the other two tools, a successful run here also sets Code "0" and Message
            // "SUCCESS".
            return new OperationResult() {Success=true, Code = "0", Message = "SUCCESS" };
        }
    }
}
