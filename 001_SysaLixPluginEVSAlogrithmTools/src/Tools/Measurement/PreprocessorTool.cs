/*
 * DoRun does no image processing of its own. It fails with a message when Image is null and
 * otherwise returns that same Image object as Data. Both property lists are empty, so the tool
 * offers no settings and produces no measured values.
 */
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.PluginCore.Json;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SysaLix.Plugin.EVSAlogrithmTools.Tools.Measurement
{
    [AlgorithmToolAttribute("ImageProcessing", "PreprocessorTool", "预处理工具", "测试预处理效果", 999, true)]
    [JsonSerializeFlag("e3c68e11-cd45-4746-be03-5baeb36459be")]
    public class PreprocessorTool : AbstractAlgorithmCanvasTool
    {
        #region props
        /// <summary>
        /// 属性集合
        /// </summary>
        private static readonly InputProperty[] InputList =
            new[]
            {
                new InputProperty[]
                {

                },
            }.SelectMany(array => array).Union(new InputProperty[]
            {
               
            }).ToArray();



        private static readonly OutputProperty[] OutputList = new OutputProperty[]
        {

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
        /// There is no initializer, so the list stays null unless something else sets it, and DoRun
        /// never reads it.
        /// </summary>
        public override List<CanvasToolInfo> CanvasTools { get; set; }

        protected override OperationResult DoRun(bool editMode = false)
        {
            if (Image == null)
            {
                return new OperationResult<Bitmap>()
                {
                    Success = false,
                    Message = "缺少图像"
                };
            }


            // On success, Data carries the input image object unmodified.
            return new OperationResult<Bitmap>
            {
                Success = true,
                Message = "",
                Data = this.Image
            };
        }
    }
}
