/*
 * Reports the average, high and low heights of one rectangular region of a 3D image, each measured
 * relative to a datum plane supplied by DatumPlaneAlgorithmTool. DoRun needs both that tool and
 * the 3D image, and fails with a message if either is absent. It aggregates the region's raw Z
 * values with the datum tool's calculation type and scales them by the datum tool's Z resolution.
 * From each value it then subtracts the plane's height at the region's centre, taken in
 * millimetres from the datum tool's X and Y resolutions.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.Geometry;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [JsonSerializeFlag("5cb00eee-21ec-438c-95b0-a522187b8700")]
    [AlgorithmTool("Measurement3d", "HeightOnDatumPlane", "三维点高度", "根据基准平面计算区域内的平均高度值，最高高度值，最低高度值", 999, true)]
    public class HeightOnDatumPlane : Abstract3DAlgorithmTool
    {
        private static readonly InputProperty[] InputList = new InputProperty[]
        {
        }
            .Union(
                new InputProperty[]
                {
                    new InputProperty()
                    {
                        // This value is passed as the ratio argument of getApproximateValue. The
                        // output descriptions explain MaxHeight and MinHeight as the mean of the
                        // top or bottom share of sorted heights.
                        Code="SampleRatio",
                        Name="最大最小值比例",
                        Description="最大最小值占整个数据的比例，0.1表示10%",
                        ValueType=PropertyValueType.Float,
                        DefaultValue=0.1d,
                        MinValue=0,
                        MaxValue=1,
                    }
                }
            ).ToArray();

        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {
            new PhysicalLengthUnitOutputProperty()
            {
                Code = "AvgHeight",
                Name = "平均高度",
                Description = "区域内所有点高度的平均值",
                ValueType = PropertyValueType.Float,
                IsJudgeCondition = true
            },
            new PhysicalLengthUnitOutputProperty()
            {
                Code = "MaxHeight",
                Name = "最高高度",
                Description = "区域内所有点的高度从高到底排序后，取最前面一定比例的数据后平均得到的高度值",
                ValueType = PropertyValueType.Float,
                IsJudgeCondition = true
            },
            new PhysicalLengthUnitOutputProperty()
            {
                Code = "MinHeight",
                Name = "最低高度",
                Description = "区域内所有点的高度从高到底排序后，取最后面一定比例的数据后平均得到的高度值",
                ValueType = PropertyValueType.Float,
                IsJudgeCondition = true
            },
        };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OutputProperty[] GetOutputProperties()
        {
            return OutputList;
        }

        /// <summary>
        /// No default list is created here, unlike the other tools in this document. DoRun reads
        /// element 0 only.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        public override bool CanChangeRoi => true;

        public override bool SupportMaskRoi => false;

        protected override OperationResult DoRun(bool editMode = false)
        {
            LengthPerPixel = 1;
            // The datum tool is checked before the image, so a run missing both reports the
            // missing plane.
            if(DatumPlaneAlgorithmTool==null)
            {
                return new OperationResult() { Success = false,Message="缺少基准平面" };
            }
            if(Image3D==null)
            {
                return new OperationResult() { Success = false, Message = "缺少3D数据" };
            }

            double[] avgArr, maxArr, minArr;
            float sampleRatio;

            List<Rectangle> rois = new List<Rectangle>();

            var roi3d = CanvasTools[0].AutoRoiData as SetRectRoi;
            rois.Add(Rectangle.Round(CanvasTools[0].AutoRoiData.BoundingBox));

            sampleRatio = InputProperties["SampleRatio"].Value.ParseFloat();

            // Using the datum tool's CalculationType aggregates this region the same way the
            // plane's source regions were aggregated.
            EVSArithm.Instance.getApproximateValue(Image3D.Z3DImage, rois.ToArray(), out avgArr, out maxArr, out minArr, sampleRatio, (int)DatumPlaneAlgorithmTool.CalculationType);
            float height2;
            // The ROI centre is converted to millimetres before the plane is evaluated. For
            // example, with an average of 2000 at ResolutionZ 0.001 and a plane height of 1.5 at
            // the centre, AvgHeight = 2000 × 0.001 − 1.5 = 0.5.
            height2 = Image3DHelper.GetHeight(DatumPlaneAlgorithmTool.DatumPlane, roi3d.CenterX * DatumPlaneAlgorithmTool.ResolutionX, roi3d.CenterY * DatumPlaneAlgorithmTool.ResolutionY);
            OutputProperties["AvgHeight"].Value = (float)(avgArr[0] * DatumPlaneAlgorithmTool.ResolutionZ - height2);
            OutputProperties["MaxHeight"].Value = (float)(maxArr[0] * DatumPlaneAlgorithmTool.ResolutionZ - height2);
            OutputProperties["MinHeight"].Value = (float)(minArr[0] * DatumPlaneAlgorithmTool.ResolutionZ - height2);

            _outputRoiDatas.Add(CanvasTools[0].AutoRoiData.GetOutputRoiData());

            return new OperationResult() { Success = true };
        }
    }
}
