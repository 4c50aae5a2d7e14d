using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using Newtonsoft.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.EVSCore.Common.Property;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.Preprocessor
{
    /// <summary>
    /// Base of the preprocessors. A new step takes its code and name from its [Preprocessor]
    /// attribute and starts with every input at its default value.
    /// </summary>
    public abstract class AbstractPreprocessor : IPreprocessor
    {
        protected AbstractPreprocessor()
        {
            var attribute = GetType().GetCustomAttribute<PreprocessorAttribute>(false);
            Code = attribute?.Code ?? GetType().Name;
            Name = attribute?.Name ?? Code;
            foreach (InputProperty property in GetInputProperties() ?? new InputProperty[0])
            {
                InputProperties[property.Code] = new PropertyValue(property);
            }
        }

        public string Id { get; set; } = System.Guid.NewGuid().ToString();

        public string Code { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; } = true;

        /// <summary>The step's settings by input code; Value is what Run reads.</summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Reuse)]
        public Dictionary<string, PropertyValue> InputProperties { get; } = new Dictionary<string, PropertyValue>();

        public virtual InputProperty[] GetInputProperties()
        {
            return new InputProperty[0];
        }

        /// <summary>Changes the image (usually in place) and returns it in Data.</summary>
        public abstract OperationResult<Bitmap> Run(Bitmap image, DetectionRegion detectionRegion = null);

        /// <summary>A deep copy with the same settings.</summary>
        public IPreprocessor Clone()
        {
            return this.SerializingClone<IPreprocessor>();
        }
    }
}
