using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Preprocessor;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>The preprocessors of a tool or a camera, run one after another on an image.</summary>
    public class PreprocessorChain
    {
        public List<IPreprocessor> Processors { get; set; } = new List<IPreprocessor>();

        public List<IPreprocessor> GetPreprocessors()
        {
            return Processors;
        }

        public void Clear()
        {
            Processors.Clear();
        }

        public void AddPreprocessors(IEnumerable<IPreprocessor> preprocessors)
        {
            Processors.AddRange(preprocessors);
        }

        /// <summary>
        /// Runs the active steps in order, each on the result of the one before. The steps may work
        /// on the given image in place. Reference-based steps get the reference image first. The
        /// first failing step stops the chain and its message is returned.
        /// </summary>
        public OperationResult<Bitmap> Run(Bitmap image, Bitmap referenceImage, DetectionRegion detectionRegion)
        {
            Bitmap current = image;
            foreach (IPreprocessor step in Processors.Where(x => x != null && x.IsActive).ToList())
            {
                if (step is IReferenceBasedPreprocessor referenceBased)
                {
                    referenceBased.ReferenceImage = referenceImage;
                }

                OperationResult<Bitmap> result = step.Run(current, detectionRegion);
                if (result == null || !result.Success || result.Data == null)
                {
                    if (current != image)
                    {
                        current.Dispose();
                    }
                    return new OperationResult<Bitmap>
                    {
                        Success = false,
                        Message = $"预处理[{step.Name}]失败: {result?.Message}",
                    };
                }

                // A step that made a new bitmap leaves the previous intermediate one unused.
                if (result.Data != current && current != image)
                {
                    current.Dispose();
                }
                current = result.Data;
            }

            return new OperationResult<Bitmap>
            {
                Success = true,
                Message = "",
                Data = current,
            };
        }
    }
}
