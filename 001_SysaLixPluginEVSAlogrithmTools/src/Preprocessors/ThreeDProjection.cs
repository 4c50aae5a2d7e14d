/*
 * ThreeDProjection is a preprocessor that reads two integer bounds, Top and Bottom, and passes
 * them with the image to the native project3DImage routine. It returns the received Bitmap as
 * Data, together with success or the native LastError message. Failures, including exceptions,
 * come back as unsuccessful results rather than throws.
 */
using System;
using System.Drawing;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.EVSCore.Preprocessor;
using SysaLix.PluginCore.Json;

namespace SysaLix.Plugin.EVSAlogrithmTools.Preprocessors
{
    [JsonSerializeFlag("a11420db-815e-4f5c-9b42-f2e2b81aff31")]
    [PreprocessorAttribute(
        code: "ThreeDProjection", name: "3D投影",
        description: "把三维高度数据投影到二维，显示剖面",
        sequence: 999,
        visible: true)]
    public class ThreeDProjection : AbstractPreprocessor
    {
        /// <summary>
        /// Both bounds have a minimum of 0 but no maximum, and nothing here checks Top against
        /// Bottom or against the image height.
        /// </summary>
        private static readonly InputProperty[] InputList = new[] {
            new InputProperty
            {
                Code = "Top",
                Name = "Y方向开始区域",
                Description = "Y方向开始区域",
                ValueType = PropertyValueType.Int_32,
                DefaultValue = 100,
                MinValue = 0
            },
            new InputProperty
            {
                Code = "Bottom",
                Name = "Y方向结束区域",
                Description = "Y方向结束区域",
                ValueType = PropertyValueType.Int_32,
                DefaultValue = 200,
                MinValue = 0
            }
        };

        public override InputProperty[] GetInputProperties()
        {
            return InputList;
        }

        public override OperationResult<Bitmap> Run(Bitmap image, DetectionRegion detectionRegion = null)
        {
            try
            {
                if (image == null)
                {
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = "缺少图像"
                    };
                }
                // The values are read from InputProperties on every call; with the defaults, the
                // routine receives top 100 and bottom 200.
                var top = InputProperties["Top"].Value.ParseInt();
                var bottom = InputProperties["Bottom"].Value.ParseInt();
                var success = PictureProcessCaller.PictureProcessArithm.project3DImage(image, top, bottom);
                return new OperationResult<Bitmap>
                {
                    Success = success,
                    Message = success ? "" : PictureProcessCaller.PictureProcessArithm.LastError,
                    Data = image
                };
            }
            catch (Exception ex)
            {
                // Any exception thrown above ends here as a failed result carrying its message and
                // no Data.
                return new OperationResult<Bitmap>
                {
                    Success = false,
                    Message = ex.Message
                };
            }
        }
    }
}
