using System.Drawing;
using System.IO;
using Newtonsoft.Json;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>A group of algorithm tools in the tool picker (the CategoryCode of their attribute).</summary>
    public class AlgorithmCategory
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string IconPath { get; set; }

        public bool Visible { get; set; } = true;

        public int Sequence { get; set; } = 999;

        /// <summary>The image at IconPath, or null when there is none.</summary>
        [JsonIgnore]
        public Image Icon => !string.IsNullOrEmpty(IconPath) && File.Exists(IconPath) ? Image.FromFile(IconPath) : null;
    }
}
