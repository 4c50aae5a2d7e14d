using System.Drawing;
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.Objects;

namespace SysaLix.EVSLib.Canvas
{
    /// <summary>Mask rectangle: the area it covers is shaded in a see-through copy of its colour.</summary>
    public class RectMask : RectObject
    {
        public override void PaintNormal(PaintContext e)
        {
            using (var brush = e.RenderTarget.CreateSolidColorBrush(Color.FromArgb(80, Color).ToD2DColor()))
            {
                e.RenderTarget.FillGeometry(Geometry, brush);
            }
            base.PaintNormal(e);
        }
    }
}
