using Newtonsoft.Json;
using SysaLix.EVSCore.Camera;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>Base of the 3-D measuring tools, which measure relative to a datum-plane tool.</summary>
    public abstract class Abstract3DAlgorithmTool : AbstractAlgorithmCanvasTool, I3DAlgorithmTool
    {
        /// <summary>The 3D image the tool measures; its 2D image is the tool's Image.</summary>
        [JsonIgnore]
        public Image3D Image3D { get; set; }

        public override void SetImage(Image3D image, bool clone = false)
        {
            Image3D old = Image3D;
            Image3D = clone && image != null ? (Image3D)image.Clone() : image;
            base.SetImage(Image3D);
            if (old != null && old != Image3D)
            {
                old.Dispose();
            }
        }
    }
}
