using System.Drawing;
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.Objects;

namespace SysaLix.EVSLib.Canvas
{
    /// <summary>
    /// Ring-sector overlay for a circle-grasp region, with its scan lines drawn along the radii
    /// from the inner to the outer radius.
    /// </summary>
    public class GraspCircleObject : SectorObject, IGraspRoi
    {
        public int ScanLineGroup { get; set; } = 12;

        public Color ScanLineColor { get; set; } = Color.FromArgb(233, 145, 17);

        public override void PaintNormal(PaintContext e)
        {
            base.PaintNormal(e);

            var sweep = EndAngle - StartAngle;
            var full = sweep == 0 || System.Math.Abs(sweep) >= 360;
            if (full)
            {
                sweep = 360;
            }
            using (var brush = e.RenderTarget.CreateSolidColorBrush(ScanLineColor.ToD2DColor()))
            {
                for (var i = 0; i < ScanLineGroup; i++)
                {
                    // A full ring spreads the lines round it; a sector puts the first and last on its edges.
                    var angle = StartAngle + sweep * i / (full ? ScanLineGroup : ScanLineGroup - 1);
                    var from = GeometryHelper.RotateVector(new PointF(InnerRadius * e.ViewPort.Scale, 0), angle);
                    var to = GeometryHelper.RotateVector(new PointF(OuterRadius * e.ViewPort.Scale, 0), angle);
                    e.RenderTarget.DrawLine(brush, 1, from.ToD2DPointF(), to.ToD2DPointF());
                }
            }
        }
    }
}
