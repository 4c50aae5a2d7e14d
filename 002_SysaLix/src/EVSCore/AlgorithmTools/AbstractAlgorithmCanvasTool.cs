using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SysaLix.EVSCore.GraspRoi;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// Base of the tools that work on regions drawn on the image (CanvasTools) and hand out shapes
    /// for their result (_outputRoiDatas). Before each run the regions follow the position
    /// correction tool, when the tool has one.
    /// </summary>
    public abstract class AbstractAlgorithmCanvasTool : AbstractAlgorithmTool, ICanvasToolRequired
    {
        protected List<IOutputRoiData> _outputRoiDatas = new List<IOutputRoiData>();

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public virtual List<CanvasToolInfo> CanvasTools { get; set; }

        public virtual bool SupportMaskRoi => false;

        public virtual bool CanChangeRoi => true;

        /// <summary>The shapes the last run handed out.</summary>
        [JsonIgnore]
        public IList<IOutputRoiData> OutputRoiData => _outputRoiDatas;

        /// <summary>The default regions of a tool: one detection rectangle.</summary>
        public static List<CanvasToolInfo> GetRoiToolInfos()
        {
            return new List<CanvasToolInfo>
            {
                new CanvasToolInfo(new SetRectRoi(), System.Guid.NewGuid().ToString())
                {
                    CanvasToolType = CanvasToolType.Rectangle,
                    RoiMode = CanvasToolMode.Roi,
                },
            };
        }

        public void ResetOutputRoiData()
        {
            _outputRoiDatas.Clear();
        }

        /// <summary>Moves every region by the position correction (TransformedRoiData, read through AutoRoiData).</summary>
        public void TransformRoi(PositionCorrectionInfo positionCorrectionInfo)
        {
            foreach (CanvasToolInfo canvasTool in CanvasTools ?? new List<CanvasToolInfo>())
            {
                canvasTool.TransformedRoiData = canvasTool.RoiData is RoiData roi && positionCorrectionInfo?.TransformMatrix != null
                    ? roi.Transform(positionCorrectionInfo)
                    : null;
            }
        }

        /// <summary>The first active search region (the first active region when there is none).</summary>
        public DetectionRegion GetSearchRoiRegion()
        {
            List<CanvasToolInfo> active = (CanvasTools ?? new List<CanvasToolInfo>()).Where(x => x.IsActived && x.AutoRoiData != null).ToList();
            CanvasToolInfo canvasTool = active.FirstOrDefault(x => x.RoiMode == CanvasToolMode.Search) ?? active.FirstOrDefault();
            return canvasTool == null ? null : new DetectionRegion { Region = canvasTool.AutoRoiData };
        }

        protected override void BeforeRun()
        {
            _outputRoiDatas.Clear();
            if (PositionCorrectionAlgorithmTool != null && PositionCorrectionAlgorithmTool != this)
            {
                TransformRoi(PositionCorrectionAlgorithmTool.PositionCorrectionInfo);
            }
        }

        /// <summary>The preprocessors work in the first active detection region.</summary>
        protected override DetectionRegion GetPreprocessRegion()
        {
            CanvasToolInfo canvasTool = (CanvasTools ?? new List<CanvasToolInfo>())
                .FirstOrDefault(x => x.IsActived && x.AutoRoiData != null && x.RoiMode == CanvasToolMode.Roi);
            return canvasTool == null ? null : new DetectionRegion { Region = canvasTool.AutoRoiData };
        }
    }
}
