using System;
using System.Drawing;
using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.Camera
{
    /// <summary>
    /// A 3D image: the height map (Z3DImage), its grey view (Z2DImage) and the camera's 2D image
    /// taken with it (Raw2DImage). Each part may be null.
    /// </summary>
    [JsonSerializeFlag("6c1b6d0e-2f0a-4b8e-9d5c-3e7f1a2b4c61")]
    public class Image3D : ICloneable, IDisposable
    {
        public Bitmap Z3DImage { get; set; }

        public Bitmap Z2DImage { get; set; }

        public Bitmap Raw2DImage { get; set; }

        /// <summary>
        /// A deep copy: every bitmap is copied.
        /// </summary>
        public object Clone()
        {
            return new Image3D
            {
                Z3DImage = Image3DHelper.Clone3DImage(Z3DImage),
                Z2DImage = Image3DHelper.Clone3DImage(Z2DImage),
                Raw2DImage = Image3DHelper.Clone3DImage(Raw2DImage),
            };
        }

        public void Dispose()
        {
            Z3DImage?.Dispose();
            Z2DImage?.Dispose();
            Raw2DImage?.Dispose();
            Z3DImage = null;
            Z2DImage = null;
            Raw2DImage = null;
        }
    }
}
