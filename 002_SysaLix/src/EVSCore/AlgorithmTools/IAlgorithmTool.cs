using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// An algorithm tool of an image process flow: it gets an image, its inputs and regions, runs,
    /// and gives its outputs (judged OK/NG against their limits).
    /// </summary>
    public interface IAlgorithmTool
    {
        string Id { get; set; }

        string Code { get; }

        string Name { get; set; }

        string CategoryCode { get; }

        /// <summary>The registration the tool was created from (an AlgorithmToolInfo, a PluginInfo).</summary>
        object ToolInfo { get; set; }

        int CcdIndex { get; set; }

        int DisplaySequence { get; set; }

        /// <summary>The number of the detection the tool runs for.</summary>
        long Sequence { get; set; }

        Bitmap Image { get; set; }

        /// <summary>The image after the preprocessors, as the editor previews it.</summary>
        Bitmap PreprocessedImage { get; set; }

        Image ThumbIcon { get; set; }

        double LengthPerPixel { get; set; }

        bool SupportMaskImage { get; }

        /// <summary>The colour extraction set in the editor; null for none.</summary>
        IColorPickUpInfo ColorPickUpInfo { get; set; }

        string DetectionReferenceImageCode { get; set; }

        IReferenceImage DetectionReferenceImage { get; set; }

        Bitmap DetectionMaskImage { get; set; }

        PreprocessorChain Preprocessors { get; set; }

        string SourceImageAlgorithmToolId { get; set; }

        IAlgorithmTool SourceImageAlgorithmTool { get; set; }

        string MaskImageAlgorithmToolId { get; set; }

        IAlgorithmTool MaskImageAlgorithmTool { get; set; }

        string PositionCorrectionAlgorithmToolId { get; set; }

        AbstractPositionCorrectionAlgorithmTool PositionCorrectionAlgorithmTool { get; set; }

        string CoordinateSystemAlgorithmToolId { get; set; }

        AbstractCoordinateSystemAlgorithmTool CoordinateSystemAlgorithmTool { get; set; }

        string DatumPlaneAlgorithmToolId { get; set; }

        AbstractDatumPlaneAlgorithmTool DatumPlaneAlgorithmTool { get; set; }

        /// <summary>Ids of further tools whose results this tool reads.</summary>
        List<string> Ids4AlgorithmToolsToDependOn { get; set; }

        IEnumerable<IAlgorithmTool> AlgorithmToolsToDependOn { get; }

        Dictionary<string, PropertyValue> InputProperties { get; }

        Dictionary<string, OutputPropertyValue> OutputProperties { get; }

        bool IsNg { get; }

        bool IsFinished { get; }

        bool IsCancelExecute { get; set; }

        /// <summary>Set when a run ends.</summary>
        ManualResetEvent ProcessFinishedEvent { get; }

        /// <summary>Milliseconds the last run took.</summary>
        double TimeElapsed { get; }

        /// <summary>Milliseconds of the last run spent before DoRun (sources and preprocessing).</summary>
        double TimeElapsedBeforeRun { get; }

        InputProperty[] GetInputProperties();

        OutputProperty[] GetOutputProperties();

        /// <summary>Resolves the *AlgorithmToolId references among the tools of the flow.</summary>
        void Init(IEnumerable<IAlgorithmTool> algorithmTools);

        void SetAlgorithmToolsToDependOn(List<IAlgorithmTool> algorithmTools);

        void SetImage(Bitmap image, bool clone = false);

        void SetImage(Image3D image, bool clone = false);

        OperationResult Run(bool editMode = false);

        /// <summary>Clears the state of the last run.</summary>
        void Reset();

        void DisposeImage();
    }
}
