/*
 * Computes a distance from the Z image of Image3D using two rectangle ROIs. The X and Z
 * resolutions come from DatumPlaneAlgorithmTool. When HasRAngle is true, getRCornerVertDis
 * supplies the value. Otherwise getRayEnd2LineDis finds an end column inside the second ROI using
 * Tolerance, and that end is drawn as a blue point. A non-zero StandardValue pulls the result
 * toward itself by dividing the deviation by Antiinterference. Both ROIs are added to
 * _outputRoiDatas for display, plus three quarter-dividing lines when HasRAngle is false.
 */
using EVSArithmCaller;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Shape;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement3d
{
    [AlgorithmTool("Measurement3d", "Distance4R2Plane", "R角到平面距离", "R角平面距离，R角需要在R角区域的中间部分;如果使用\"3D投影\"预处理算法，预处理算法的Y方向高度应该跟检测ROI区域的高度一致", 999, true)]
    [JsonSerializeFlag("8113daef-f3af-4c2e-b704-4523d855ea40")]
    public class Distance4R2Plane : Abstract3DAlgorithmTool
    {
        #region props
        /// <summary>
        /// 输入属性集合
        /// </summary>
        private static readonly InputProperty[] InputList =
            new[]
            {
                new InputProperty[]
                {

                }
            }.SelectMany(array => array).Union(
                new[]
                {
                    new InputProperty()
                    {
                        // This flag picks the EVSArithm routine in DoRun. Only when it is false is
                        // the Tolerance field shown and the end point and quarter lines drawn.
                        Code = "HasRAngle",
                        Name = "R角存在",
                        Description = "如果R角不存在，悬崖点必须处于 1/4 ROI区域内",
                        ValueType = PropertyValueType.Bool,
                        DefaultValue = true,
                    },
                     new InputProperty()
                    {
                        Code="Tolerance",
                        Name="端点容差",
                        Description="当某个点偏离平面的值超过此阈值时，认为此点为端点（从ROI中心开始检测）",
                        ValueType=PropertyValueType.Float,
                        MinValue=0.001,
                        MaxValue=1,
                        DefaultValue=0.1,
                        VisibilityDependencies=new VisibilityDependency[]{  new VisibilityDependency("HasRAngle",false)},
                    },
                     new InputProperty()
                    {
                        Code="Antiinterference",
                        Name="抗干扰系统",
                        Description="增加算法稳定性",
                        ValueType=PropertyValueType.Float,
                        MinValue=1,
                        MaxValue=10,
                        DefaultValue=1,
                        IsAdvanced=true
                    },
                     new InputProperty()
                    {
                        Code="StandardValue",
                        Name="标准值",
                        Description="标准值",
                        ValueType=PropertyValueType.Float,
                        MinValue=0,
                        MaxValue=1000,
                        IsAdvanced=true
                    }
                }).ToArray();





        /// <summary>
        /// 输出属性集合
        /// </summary>
        private static readonly OutputProperty[] OutputList = new[]
        {

                       new PhysicalLengthUnitOutputProperty
            {
                // DoRun writes this output under this code after the StandardValue adjustment.
                Code = "Distance",
                Name = "距离",
                Description = "R角到平面的距离",
                ValueType = PropertyValueType.Float,
                IsJudgeCondition = true,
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


        #endregion

        /// <summary>
        /// Order matters here. DoRun reads index 0 as 区域1 and index 1 as R角区域, and both are created
        /// as SetRectRoi so that the as-casts succeed. Each instance gets fresh Guid identifiers.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo>
        {
            new CanvasToolInfo(new SetRectRoi { DisplayName = "区域1" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
            new CanvasToolInfo(new SetRectRoi { DisplayName = "R角区域" }, Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.SetRect },
        };

        public override bool CanChangeRoi { get { return true; } }
        public override bool SupportMaskRoi { get { return false; } }

        protected override OperationResult DoRun(bool editMode = false)
        {
            // This is reset on every run, before the checks, so it is 1 even when the run fails
            // early.
            this.LengthPerPixel = 1;

            // Both distance routines take ResolutionX and ResolutionZ from this tool, so it must
            // be present.
            if (this.DatumPlaneAlgorithmTool == null)
            {
                return new OperationResult() { Success = false, Message = "缺少基准平面" };
            }
            if (this.Image3D == null)
            {
                return new OperationResult() { Success = false, Message = "缺少3D数据" };
            }


            // The as-cast gives null for an ROI that is not a rectangle, and BoundingBox is read
            // without a check, so both canvas tools must stay SetRectRoi.
            var rect1 = this.CanvasTools[0].AutoRoiData as SetRectRoi;
            var rect2 = this.CanvasTools[1].AutoRoiData as SetRectRoi;

            var box1 = rect1.BoundingBox;
            var box2 = rect2.BoundingBox;
            // Casting to int truncates each value separately. For example, X 10.7 and Width 20.9
            // become 10 and 20, so the right edge moves from 31.6 to 30.
            var rect = new System.Drawing.Rectangle((int)box1.Location.X, (int)box1.Location.Y, (int)box1.Width, (int)box1.Height);
            var rect_ = new System.Drawing.Rectangle((int)box2.Location.X, (int)box2.Location.Y, (int)box2.Width, (int)box2.Height);


            float distance = 0;

            bool hasR = this.InputProperties["HasRAngle"].Value.ParseBool();

            if (hasR)
            {
                EVSArithm.Instance.getRCornerVertDis(this.Image3D.Z3DImage, rect, rect_, this.DatumPlaneAlgorithmTool.ResolutionX, this.DatumPlaneAlgorithmTool.ResolutionZ, out float _dis);
                distance = _dis;
            }

            else
            {
                // The 0 is ParseFloat's fallback argument, while the property itself limits
                // entered values to 0.001 to 1.
                float tolerance = this.InputProperties["Tolerance"].Value.ParseFloat(0);
                // endX comes back through out, and the lines below treat it as a column offset
                // from the left edge of the second ROI.
                EVSArithm.Instance.getRayEnd2LineDis(this.Image3D.Z3DImage, rect, rect_, tolerance, this.DatumPlaneAlgorithmTool.ResolutionX, this.DatumPlaneAlgorithmTool.ResolutionZ, out float _dis, out int endX);
                distance = _dis;

                // This converts endX to canvas coordinates, taking the left edge as CenterX minus
                // half of Width. For example, CenterX 200, Width 100 and endX 30 give x = 200 − 50
                // + 30 = 180, and y stays at the ROI's vertical centre.
                float x = CanvasTools[1].AutoRoiData.CenterX - CanvasTools[1].AutoRoiData.Width / 2 + endX;
                float y = CanvasTools[1].AutoRoiData.CenterY;
                PointF p1 = new PointF(x, y);
                this._outputRoiDatas.Add(
                    new RenderPoint(p1) { Radius = 5, Color = Color.RoyalBlue });




            }




            // Zero means no standard value, and the adjustment below is skipped.
            float standardValue = this.InputProperties["StandardValue"].Value.ParseFloat(0);
            if (standardValue != 0)
            {
                float antiinterference = this.InputProperties["Antiinterference"].Value.ParseFloat(0);
                // The deviation from the standard is divided by Antiinterference. With distance
                // 1.2, standard 1.0 and Antiinterference 2, the result is (1.2 − 1.0) / 2 + 1.0 =
                // 1.1, and a factor of 1 leaves the distance unchanged.
                distance = (distance - standardValue) / antiinterference + standardValue;
            }

            // The value is stored after the adjustment, so Distance holds the adjusted figure
            // whenever StandardValue is set.
            this.OutputProperties["Distance"].Value = distance;
            // The ROI outlines are added after the optional end point, so that point comes first
            // in _outputRoiDatas.
            var outputRect1 = this.CanvasTools[0].AutoRoiData.GetOutputRoiData();
            var outputRect2 = this.CanvasTools[1].AutoRoiData.GetOutputRoiData();
            _outputRoiDatas.Add(outputRect1);
            _outputRoiDatas.Add(outputRect2);



            if (!hasR)
            {
                // Splitting the ROI into 4 gives 3 inner boundaries, hence the loop to dd − 1.
                // With TopLeft.X 100 and Width 80, each part is 20 wide and lines fall at x = 120,
                // 140 and 160, each spanning the full ROI height.
                int dd = 4;//等分成4份
                float width = CanvasTools[1].AutoRoiData.Width / dd;
                float height = CanvasTools[1].AutoRoiData.Height;
                for (int i = 0; i < dd - 1; i++)
                {
                    float rectLeft = CanvasTools[1].AutoRoiData.TopLeft.X + width * (i + 1);
                    float rectTop = CanvasTools[1].AutoRoiData.TopLeft.Y;

                    _outputRoiDatas.Add(
                        new RenderLine(new PointF(rectLeft, rectTop), new PointF(rectLeft, rectTop + height))
                        { Color = Color.OrangeRed });

                }
            }
            // No Message is set on success.
            return new OperationResult
            {
                Success = true,
            };
        }
    }
}
