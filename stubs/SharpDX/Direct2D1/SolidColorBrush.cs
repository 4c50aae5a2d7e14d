// Stands in for SharpDX.Direct2D1.SolidColorBrush (SharpDX): a brush of one colour.
using System;
using System.Drawing;
using SharpDX.Mathematics.Interop;

namespace SharpDX.Direct2D1
{
    public class SolidColorBrush : Brush
    {
        /// <summary>
        /// renderTarget is ignored here; SharpDX creates the brush on it.
        /// </summary>
        public SolidColorBrush(RenderTarget renderTarget, RawColor4 color)
        {
            Color = color;
        }

        public RawColor4 Color { get; set; }

        internal override Color GdiColor => System.Drawing.Color.FromArgb(ToByte(Color.A), ToByte(Color.R), ToByte(Color.G), ToByte(Color.B));

        private static int ToByte(float value) => (int)Math.Round(Math.Max(0f, Math.Min(1f, value)) * 255);
    }
}
