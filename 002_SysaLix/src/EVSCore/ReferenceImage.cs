using System;
using System.Drawing;
using Newtonsoft.Json;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Common;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore
{
    /// <summary>
    /// A reference (base) image registered for a CCD: the image the tools' ROIs are drawn on.
    /// The bitmap is kept in its own file (Code.Ext) beside the flow's settings, not in the JSON.
    /// </summary>
    [JsonSerializeFlag("a41d7c3b-95e2-4f16-8c0d-7b2e6f9a1d35")]
    public class ReferenceImage : IReferenceImage, ICloneable
    {
        private string _code;

        /// <summary>
        /// Number of the image among the flow's reference images.
        /// </summary>
        public int ImageIndex { get; set; }

        /// <summary>
        /// The camera config the image was taken with.
        /// </summary>
        public int CameraConfigIndex { get; set; }

        /// <summary>
        /// Key of the image; by default "ImageIndex-camera number", e.g. "3-1" (the camera number
        /// is CameraConfigIndex + 1).
        /// </summary>
        public string Code
        {
            get { return _code ?? $"{ImageIndex}-{CameraConfigIndex + 1}"; }
            set { _code = value; }
        }

        /// <summary>
        /// File extension (format) the image is saved with.
        /// </summary>
        public string Ext { get; set; } = "png";

        public bool Is3DImage { get; set; }

        [JsonIgnore]
        public Bitmap BitmapImage { get; set; }

        [JsonIgnore]
        public Image DisplayImage => BitmapImage;

        /// <summary>
        /// A copy with its own copy of the bitmap.
        /// </summary>
        public object Clone()
        {
            return new ReferenceImage
            {
                _code = _code,
                ImageIndex = ImageIndex,
                CameraConfigIndex = CameraConfigIndex,
                Ext = Ext,
                Is3DImage = Is3DImage,
                BitmapImage = BitmapImage?.CloneBitmap(),
            };
        }
    }
}
