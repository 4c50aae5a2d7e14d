using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using SysaLix.EVSCore.Camera;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// Base of the algorithm tools. A new tool takes its code, name and category from its
    /// [AlgorithmTool] attribute and starts with every input at its default value. Run applies
    /// the preprocessors to the image, then DoRun does the tool's work.
    /// </summary>
    public abstract class AbstractAlgorithmTool : IAlgorithmTool, ICloneable, IDisposable
    {
        private bool _lastRunFailed;

        protected AbstractAlgorithmTool()
        {
            var attribute = GetType().GetCustomAttribute<AlgorithmToolAttribute>(false);
            Code = attribute?.Code ?? GetType().Name;
            Name = attribute?.Name ?? Code;
            CategoryCode = attribute?.CategoryCode;
            foreach (InputProperty property in GetInputProperties() ?? new InputProperty[0])
            {
                InputProperties[property.Code] = new PropertyValue(property);
            }
            foreach (OutputProperty property in GetOutputProperties() ?? new OutputProperty[0])
            {
                OutputProperties[property.Code] = new OutputPropertyValue(property);
            }
        }

        public string Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string CategoryCode { get; set; }

        [JsonIgnore]
        public object ToolInfo { get; set; }

        public int CcdIndex { get; set; }

        public int DisplaySequence { get; set; }

        [JsonIgnore]
        public long Sequence { get; set; }

        [JsonIgnore]
        public Bitmap Image { get; set; }

        [JsonIgnore]
        public Bitmap PreprocessedImage { get; set; }

        [JsonIgnore]
        public Image ThumbIcon { get; set; }

        public double LengthPerPixel { get; set; } = 1;

        public virtual bool SupportMaskImage => false;

        public IColorPickUpInfo ColorPickUpInfo { get; set; }

        public string DetectionReferenceImageCode { get; set; }

        [JsonIgnore]
        public IReferenceImage DetectionReferenceImage { get; set; }

        [JsonIgnore]
        public Bitmap DetectionMaskImage { get; set; }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public PreprocessorChain Preprocessors { get; set; } = new PreprocessorChain();

        public string SourceImageAlgorithmToolId { get; set; }

        [JsonIgnore]
        public IAlgorithmTool SourceImageAlgorithmTool { get; set; }

        public string MaskImageAlgorithmToolId { get; set; }

        [JsonIgnore]
        public IAlgorithmTool MaskImageAlgorithmTool { get; set; }

        public string PositionCorrectionAlgorithmToolId { get; set; }

        [JsonIgnore]
        public AbstractPositionCorrectionAlgorithmTool PositionCorrectionAlgorithmTool { get; set; }

        public string CoordinateSystemAlgorithmToolId { get; set; }

        [JsonIgnore]
        public AbstractCoordinateSystemAlgorithmTool CoordinateSystemAlgorithmTool { get; set; }

        public string DatumPlaneAlgorithmToolId { get; set; }

        [JsonIgnore]
        public AbstractDatumPlaneAlgorithmTool DatumPlaneAlgorithmTool { get; set; }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<string> Ids4AlgorithmToolsToDependOn { get; set; } = new List<string>();

        [JsonIgnore]
        public IEnumerable<IAlgorithmTool> AlgorithmToolsToDependOn { get; private set; } = new List<IAlgorithmTool>();

        /// <summary>The tool's settings by input code; Value is what DoRun reads.</summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public Dictionary<string, PropertyValue> InputProperties { get; } = new Dictionary<string, PropertyValue>();

        /// <summary>The tool's results by output code, with their judge limits.</summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public Dictionary<string, OutputPropertyValue> OutputProperties { get; } = new Dictionary<string, OutputPropertyValue>();

        /// <summary>The same dictionaries under the names some tools use.</summary>
        protected Dictionary<string, PropertyValue> Inputs => InputProperties;

        protected Dictionary<string, OutputPropertyValue> Outputs => OutputProperties;

        protected Dictionary<string, OutputPropertyValue> _outputProperties => OutputProperties;

        /// <summary>True when the last run failed or a judged output is outside its limits.</summary>
        [JsonIgnore]
        public bool IsNg => _lastRunFailed
                            || OutputProperties.Values.Any(x => x.Property != null && x.Property.IsJudgeCondition && x.IsNg());

        [JsonIgnore]
        public bool IsFinished { get; private set; }

        [JsonIgnore]
        public bool IsCancelExecute { get; set; }

        [JsonIgnore]
        public ManualResetEvent ProcessFinishedEvent { get; } = new ManualResetEvent(false);

        [JsonIgnore]
        public double TimeElapsed { get; private set; }

        [JsonIgnore]
        public double TimeElapsedBeforeRun { get; private set; }

        public virtual InputProperty[] GetInputProperties()
        {
            return new InputProperty[0];
        }

        public virtual OutputProperty[] GetOutputProperties()
        {
            return new OutputProperty[0];
        }

        public void Init(IEnumerable<IAlgorithmTool> algorithmTools)
        {
            List<IAlgorithmTool> tools = algorithmTools?.ToList() ?? new List<IAlgorithmTool>();
            IAlgorithmTool Find(string id) => string.IsNullOrEmpty(id) ? null : tools.FirstOrDefault(x => x.Id == id && x != this);
            SourceImageAlgorithmTool = Find(SourceImageAlgorithmToolId);
            MaskImageAlgorithmTool = Find(MaskImageAlgorithmToolId);
            PositionCorrectionAlgorithmTool = Find(PositionCorrectionAlgorithmToolId) as AbstractPositionCorrectionAlgorithmTool;
            CoordinateSystemAlgorithmTool = Find(CoordinateSystemAlgorithmToolId) as AbstractCoordinateSystemAlgorithmTool;
            DatumPlaneAlgorithmTool = Find(DatumPlaneAlgorithmToolId) as AbstractDatumPlaneAlgorithmTool;
            // A tool read back from its flow gets its registration again.
            ToolInfo = ToolInfo ?? SysaLix.PluginCore.Plugin.PluginManager.Instance.GetFactory<IAlgorithmControllerFactory>()?.AlgorithmToolInfos.FirstOrDefault(x => x.Code == Code);
        }

        public void SetAlgorithmToolsToDependOn(List<IAlgorithmTool> algorithmTools)
        {
            AlgorithmToolsToDependOn = algorithmTools ?? new List<IAlgorithmTool>();
        }

        public void SetImage(Bitmap image, bool clone = false)
        {
            Bitmap old = Image;
            Image = clone && image != null ? ImageUtility.CloneBitmap(image) : image;
            if (old != null && old != image && old != Image)
            {
                old.Dispose();
            }
        }

        public virtual void SetImage(Image3D image, bool clone = false)
        {
            Image3D image3D = clone && image != null ? (Image3D)image.Clone() : image;
            SetImage(image3D?.Raw2DImage ?? image3D?.Z2DImage);
        }

        /// <summary>
        /// Runs the tool once: takes the image of the source tool and the mask of the mask tool
        /// when they are set, applies the colour extraction and the preprocessors, then DoRun.
        /// Never throws: an exception becomes a failed result.
        /// </summary>
        public OperationResult Run(bool editMode = false)
        {
            var stopwatch = Stopwatch.StartNew();
            IsFinished = false;
            OperationResult result;
            try
            {
                foreach (OutputPropertyValue output in OutputProperties.Values)
                {
                    output.Value = null;
                }
                BeforeRun();

                if (SourceImageAlgorithmTool?.Image != null)
                {
                    SetImage(SourceImageAlgorithmTool.Image, true);
                }
                if (MaskImageAlgorithmTool?.Image != null)
                {
                    DetectionMaskImage = MaskImageAlgorithmTool.Image;
                }

                Bitmap image = Image;
                ProcessColorPickUp(ref image, "");
                Image = image;
                result = Preprocess();
                TimeElapsedBeforeRun = stopwatch.Elapsed.TotalMilliseconds;
                if (result.Success)
                {
                    result = DoRun(editMode) ?? new OperationResult { Success = false, Message = "算法无结果" };
                }
            }
            catch (Exception ex)
            {
                result = new OperationResult { Success = false, Message = ex.Message };
            }
            finally
            {
                stopwatch.Stop();
                TimeElapsed = stopwatch.Elapsed.TotalMilliseconds;
                IsFinished = true;
                ProcessFinishedEvent.Set();
            }

            _lastRunFailed = !result.Success;
            return result;
        }

        /// <summary>
        /// Sets every numeric output to 0, for a run that finds nothing; text outputs stay empty.
        /// </summary>
        protected void SetNumericOutputsToZero()
        {
            foreach (OutputProperty output in GetOutputProperties().Where(x => x.ValueType != PropertyValueType.String))
            {
                OutputProperties[output.Code].Value = 0;
            }
        }

        /// <summary>Called by Run before the image is preprocessed.</summary>
        protected virtual void BeforeRun()
        {
        }

        /// <summary>The region the preprocessors work in; none by default.</summary>
        protected virtual DetectionRegion GetPreprocessRegion()
        {
            return null;
        }

        private OperationResult Preprocess()
        {
            if (Image == null || Preprocessors == null || !Preprocessors.Processors.Any(x => x != null && x.IsActive))
            {
                return new OperationResult { Success = true };
            }
            OperationResult<Bitmap> preprocessed = Preprocessors.Run(Image, DetectionReferenceImage?.BitmapImage, GetPreprocessRegion());
            if (!preprocessed.Success)
            {
                return preprocessed;
            }
            SetImage(preprocessed.Data);
            return preprocessed;
        }

        /// <summary>
        /// Applies the colour extraction of ColorPickUpInfo to a colour image, replacing it by an
        /// 8-bit gray one: 1 (colour binarisation) white where no channel differs from the picked
        /// colour by more than Sensitivity·255, else black; 2 (colour density) 255 less the largest
        /// channel difference; 3 (gray) the gray image. Gray images and type 0 stay as they are.
        /// message is not used.
        /// </summary>
        protected OperationResult ProcessColorPickUp(ref Bitmap image, string message)
        {
            IColorPickUpInfo info = ColorPickUpInfo;
            if (info == null || info.ProcessType == 0 || image == null || image.Is8Bitmap())
            {
                return new OperationResult { Success = true };
            }
            Color pick = info.PickUpPointRGB;
            var gray = new Bitmap(image.Width, image.Height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            gray.SetGray8Palette();
            // The whole bitmap is locked: libgdiplus writes a locked sub-rectangle of an 8-bit
            // bitmap into its top-left corner.
            var data = gray.LockBits(new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, gray.PixelFormat);
            using (var colour = new Bitmap(image))
            {
                for (int y = 0; y < image.Height; y++)
                {
                    var row = new byte[image.Width];
                    for (int x = 0; x < image.Width; x++)
                    {
                        Color c = colour.GetPixel(x, y);
                        int diff = Math.Max(Math.Abs(c.R - pick.R), Math.Max(Math.Abs(c.G - pick.G), Math.Abs(c.B - pick.B)));
                        row[x] = (byte)(info.ProcessType == 1 ? (diff <= info.Sensitivity * 255 ? 255 : 0)
                            : info.ProcessType == 2 ? 255 - diff : (299 * c.R + 587 * c.G + 114 * c.B + 500) / 1000);
                    }
                    System.Runtime.InteropServices.Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
                }
            }
            gray.UnlockBits(data);
            image.Dispose();
            image = gray;
            return new OperationResult { Success = true };
        }

        protected abstract OperationResult DoRun(bool editMode = false);

        public virtual void Reset()
        {
            IsFinished = false;
            IsCancelExecute = false;
            _lastRunFailed = false;
            ProcessFinishedEvent.Reset();
        }

        public virtual void DisposeImage()
        {
            Image?.Dispose();
            Image = null;
        }

        /// <summary>A copy with the same settings (through JSON), sharing the registration.</summary>
        public virtual object Clone()
        {
            var clone = (AbstractAlgorithmTool)this.SerializingClone<IAlgorithmTool>();
            clone.ToolInfo = ToolInfo;
            return clone;
        }

        public void Dispose()
        {
            DisposeImage();
            ProcessFinishedEvent.Dispose();
        }
    }
}
