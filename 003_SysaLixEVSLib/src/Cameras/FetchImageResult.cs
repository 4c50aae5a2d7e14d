using System.Collections.Generic;
using SysaLix.EVSCore.Camera;

namespace SysaLix.EVSLib.Cameras
{
    /// <summary>
    /// The images one FetchImages call got for a flow; configs whose capture failed are left out.
    /// </summary>
    public class FetchImageResult
    {
        public List<ICapturedImage> Images { get; } = new List<ICapturedImage>();

        public long Sequence { get; set; }

        /// <summary>
        /// True when no image was fetched.
        /// </summary>
        public bool HasError => Images.Count == 0;
    }
}
