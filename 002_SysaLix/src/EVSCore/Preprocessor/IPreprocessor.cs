using System.Collections.Generic;
using System.Drawing;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;

namespace SysaLix.EVSCore.Preprocessor
{
    /// <summary>One step that changes an image before a tool looks at it.</summary>
    public interface IPreprocessor
    {
        /// <summary>Identifies the step within its chain.</summary>
        string Id { get; set; }

        string Code { get; }

        string Name { get; set; }

        /// <summary>False when the step is switched off; the chain skips it.</summary>
        bool IsActive { get; set; }

        Dictionary<string, PropertyValue> InputProperties { get; }

        InputProperty[] GetInputProperties();

        OperationResult<Bitmap> Run(Bitmap image, DetectionRegion detectionRegion = null);

        IPreprocessor Clone();
    }
}
