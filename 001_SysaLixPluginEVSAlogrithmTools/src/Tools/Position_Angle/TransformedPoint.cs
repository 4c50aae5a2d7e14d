/*
 * Reports one point's coordinates before and after position correction. The point is a single
 * cross ROI on the canvas. When UseInputData is true, the point is instead taken from the X and Y
 * inputs, which are written into that ROI, and its transformed copy is rebuilt from
 * PositionCorrectionAlgorithmTool's PositionCorrectionInfo. DoRun then takes the first coordinate
 * pair from RoiData and the second from AutoRoiData and writes them to the four outputs.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.PluginCore.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Position_Angle
{
    [AlgorithmToolAttribute("PositionAngle", "TransformedPoint", "位置补正后的点", "获取基准图像上的一个点在位置补正后的坐标", 999, true)]
    [JsonSerializeFlag("744703f1-5c78-4a47-9845-4cff227a444c")]
    public class TransformedPoint : AbstractAlgorithmCanvasTool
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
            }.SelectMany(array => array).Union(new[]
            {
                new InputProperty()
                {
                    // When this is true, the X and Y inputs become visible and overwrite the
                    // canvas point's centre in DoRun. When it is false, the point stays wherever
                    // the ROI sits on the canvas.
                    Code = "UseInputData",
                    Name = "使用输入坐标",
                    Description = "使用输入值作为点的位置而不是图像中的位置",
                    ValueType = PropertyValueType.Bool,
                    DefaultValue = false,
                },
                new InputProperty()
                {
                    Code = "X",
                    Name = "X",
                    Description = "点的X坐标",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 0,
                    VisibilityDependencies = new [] { new VisibilityDependency("UseInputData", value: true) }
                },
                new InputProperty()
                {
                    Code = "Y",
                    Name = "Y",
                    Description = "点的Y坐标",
                    ValueType = PropertyValueType.Int,
                    DefaultValue = 0,
                    VisibilityDependencies = new [] { new VisibilityDependency("UseInputData", value: true) }
                }
            }).ToArray();





        /// <summary>
        /// 输出属性集合
        /// </summary>
        private static readonly OutputProperty[] OutputList = new[]
        {
            new OutputProperty()
            {
                // X and Y receive the centre of RoiData, while Transformed_X and Transformed_Y
                // receive the centre of AutoRoiData.
                Code="X",
                Name="位置补正前的X坐标",
                Description="位置补正后的X坐标",
                ValueType=PropertyValueType.Float
            },
            new OutputProperty()
            {
                Code="Y",
                Name="位置补正前的Y坐标",
                Description="位置补正后的Y坐标",
                ValueType=PropertyValueType.Float
            },
            new OutputProperty()
            {
                Code="Transformed_X",
                Name="位置补正后的X坐标",
                Description="位置补正后的X坐标",
                ValueType=PropertyValueType.Float
            },
            new OutputProperty()
            {
                Code="Transformed_Y",
                Name="位置补正后的Y坐标",
                Description="位置补正后的Y坐标",
                ValueType=PropertyValueType.Float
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
        /// The list holds exactly one point ROI of type SetCrossRoi. DoRun reads index 0 and casts
        /// it, so the list must keep that shape.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; } = new List<CanvasToolInfo> { new CanvasToolInfo(new SetCrossRoi(), Guid.NewGuid().ToString()) { CanvasToolType = CanvasToolType.Point } };

        protected override OperationResult DoRun(bool editMode = false)
        {
            // RoiData is changed in place when UseInputData is true, so the entered coordinates
            // stay on the canvas tool after the run.
            SetCrossRoi unTransformedROI = CanvasTools[0].RoiData as SetCrossRoi;
            bool useInputData = InputProperties["UseInputData"].Value.ParseBool();

            if (useInputData)
            {
                // The inputs are ints, so the centre lands on whole pixel positions.
                unTransformedROI.CenterX = InputProperties["X"].Value.ParseInt(0);
                unTransformedROI.CenterY = InputProperties["Y"].Value.ParseInt(0);
                // Without a position-correction tool, TransformedRoiData is left as it was.
                if (this.PositionCorrectionAlgorithmTool != null)
                {
                    // The transform is computed from the centre just set above, so the transformed
                    // copy follows the entered point.
                    CanvasTools[0].TransformedRoiData = unTransformedROI.Transform(this.PositionCorrectionAlgorithmTool.PositionCorrectionInfo) as IRoiData;
                }
            }



            // This value is read only after the optional rebuild above.
            SetCrossRoi transformedROI = CanvasTools[0].AutoRoiData as SetCrossRoi;

            // These outputs are declared Float but receive whatever CenterX and CenterY hold.
            OutputProperties["X"].Value = unTransformedROI.CenterX;
            OutputProperties["Y"].Value = unTransformedROI.CenterY;

            OutputProperties["Transformed_X"].Value = transformedROI.CenterX;
            OutputProperties["Transformed_Y"].Value = transformedROI.CenterY;

            return new OperationResult
            {
                Success = true,
            };
        }
    }
}
