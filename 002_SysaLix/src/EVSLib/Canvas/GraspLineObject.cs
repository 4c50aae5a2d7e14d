/*
 * Draws two rectangular region overlays on a Direct2D canvas, each adding extra marks after the
 * base rectangle is painted. The first mark is a stack of horizontal scan lines with arrowheads
 * that show scan direction. The second is a vertical chain of short segments, each ending in a
 * downward arrowhead, used as guides. All positions come from the rectangle's scaled draw width
 * and height, centred on the drawing origin, so the marks follow the zoom. GraspLineObject can
 * flip the arrows and takes caller colours, while GraspPointObject has fixed colours, always
 * points right and draws nothing extra when ShowGuides is false.
 */
using System.Drawing;
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.Objects;
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;
using Factory = SharpDX.Direct2D1.Factory;

namespace SysaLix.EVSLib.Canvas
{
    public class GraspLineObject : RectObject, IGraspRoi
    {
        /// <summary>
        /// When true, each scan line's arrowhead sits at its left end and points left, instead of
        /// sitting at the right end and pointing right.
        /// </summary>
        public virtual bool ReverseDirection { get; set; }

        /// <summary>
        /// Number of horizontal scan lines. They are spread evenly from the top inset to the bottom
        /// inset, so the spacing is divided by ScanLineGroup - 1.
        /// </summary>
        public virtual int ScanLineGroup { get; set; } = 20;

        /// <summary>
        /// Even-indexed scan lines use the first colour and odd-indexed ones the second, which
        /// gives alternating stripes; the third colour fills the guide arrowheads.
        /// </summary>
        public Color ScanLineColor { get; set; } = Color.FromArgb(233, 237, 240);
        public Color ScanLineColor2 { get; set; } = Color.FromArgb(119, 132, 135);
        public Color ScanLineColor3 { get; set; } = Color.FromArgb(233, 145, 17);

        public bool ShowGuides { get; set; } = true;

        public bool ShowDirectionGuides { get; set; } = true;

        public override void PaintNormal(PaintContext e)
        {
            base.PaintNormal(e);

            // halfLineWidth insets each scan line from the left and right edges, and lineoffset
            // insets the first and last positions from the top and bottom; neither is multiplied
            // by the zoom scale.
            var halfLineWidth = 10;
            var lineoffset = 5;
            // The three brushes are created on every paint call and disposed when the using block
            // ends, so a colour change shows on the next repaint.
            using (var brush = e.RenderTarget.CreateSolidColorBrush(ScanLineColor.ToD2DColor()))
            using (var brush2 = e.RenderTarget.CreateSolidColorBrush(ScanLineColor2.ToD2DColor()))
            using (var brush3 = e.RenderTarget.CreateSolidColorBrush(ScanLineColor3.ToD2DColor()))
            {
                // 绘制方向标识
                if (ShowDirectionGuides)
                {
                    // Example: a draw height of 200 with 20 lines gives a spacing of (200 - 10) /
                    // 19 = 10 and a first line at -100 + 5 = -95, so lines sit at -95, -85, ...
                    // 95, with the last one exactly on the bottom inset.
                    var nextline = (GetDrawHeight(e.ViewPort.Scale) - lineoffset * 2f) / (ScanLineGroup - 1);
                    var topOffset = -GetDrawHeight(e.ViewPort.Scale) / 2 + lineoffset;
                    for (var i = 0; i < ScanLineGroup; i++)
                    {
                        var lineBrush = i % 2 == 0 ? brush : brush2;

                        // Each line spans from -halfWidth + 10 to +halfWidth - 10 at a constant y,
                        // so from and to always share the same y.
                        var from = new RawVector2(-GetDrawWidth(e.ViewPort.Scale) / 2 + halfLineWidth, topOffset + nextline * i);
                        var to = new RawVector2(GetDrawWidth(e.ViewPort.Scale) / 2 - halfLineWidth, topOffset + nextline * i);

                        e.RenderTarget.DrawLine(from, to, lineBrush);

                        if (ReverseDirection)
                        {
                            // Reversed arrowhead: the tip is at the left end and the base is 10
                            // units to the right, 3 units above and below, forming a left-pointing
                            // triangle; to.Y equals from.Y here.
                            using (var geometry = e.Factory.CreatePathGeometry().OpenAction(sink =>
                                {
                                    sink.BeginFigure(from, FigureBegin.Filled);
                                    sink.AddLine(new RawVector2(from.X + 10, to.Y + 3));
                                    sink.AddLine(new RawVector2(from.X + 10, to.Y - 3));
                                    sink.EndFigure(FigureEnd.Closed);
                                }))
                            {
                                e.RenderTarget.FillGeometry(geometry, lineBrush);
                            }
                            // Skips the default right-pointing arrowhead so that each line gets
                            // only one arrowhead.
                            continue;
                        }

                        // Default arrowhead: the tip is at the right end and the base is 10 units
                        // to the left, pointing right.
                        using (var geometry = e.Factory.CreatePathGeometry().OpenAction(sink =>
                        {
                            sink.BeginFigure(to, FigureBegin.Filled);
                            sink.AddLine(new RawVector2(to.X - 10, to.Y - 3));
                            sink.AddLine(new RawVector2(to.X - 10, to.Y + 3));
                            sink.EndFigure(FigureEnd.Closed);
                        }))
                        {
                            e.RenderTarget.FillGeometry(geometry, lineBrush);
                        }
                    }
                }

                // 绘制参考线

                if (ShowGuides)
                {
                    // Six segments split the inset height evenly and are chained end to end along
                    // x = 0. Example: a draw height of 130 gives a spacing of (130 - 10) / 6 = 20
                    // starting at -60, so segments run -60 to -40, -40 to -20, and so on up to 40
                    // to 60.
                    var guidecount = 6;
                    var nextline = (GetDrawHeight(e.ViewPort.Scale) - lineoffset * 2) / guidecount;
                    var topOffset = -GetDrawHeight(e.ViewPort.Scale) / 2 + lineoffset;
                    for (var i = 0; i < guidecount; i++)
                    {
                        var from = new RawVector2(0, topOffset + nextline * i);
                        var to = new RawVector2(0, topOffset + nextline * (i + 1));
                        e.RenderTarget.DrawLine(brush2, 1, from, to);

                        // The tip sits at the segment's lower end, with the base 10 units above
                        // and 14 units wide, so each arrow points down; it is filled with the
                        // third colour.
                        using (var triangle = e.Factory.CreatePathGeometry().OpenAction(sink =>
                        {
                            sink.BeginFigure(to, FigureBegin.Filled);
                            sink.AddLine(new RawVector2(to.X - 7, to.Y - 10));
                            sink.AddLine(new RawVector2(to.X + 7, to.Y - 10));
                            sink.EndFigure(FigureEnd.Closed);
                        }))
                        {
                            e.RenderTarget.FillGeometry(triangle, brush3);
                        }
                    }
                }
                
            }
        }
    }
    
    /// <summary>
    /// Rectangular region overlay with hard-coded colours, a default of three scan lines and arrows
    /// that always point right; every extra mark depends on ShowGuides.
    /// </summary>
    public class GraspPointObject : RectObject, IGraspRoi
    {
        /// <summary>
        /// With the default of 3 lines and a draw height of 100, the spacing is (100 - 10) / 2 =
        /// 45, which places lines at -45, 0 and 45.
        /// </summary>
        public int ScanLineGroup { get; set; } = 3;

        public bool ShowGuides { get; set; } = true;
        public bool ShowDirectionGuides { get; set; } = true;

        public override void PaintNormal(PaintContext e)
        {
            base.PaintNormal(e);

            // This outer check gates both the direction arrows and the guides, so
            // ShowDirectionGuides has no visible effect while ShowGuides is false.
            if (ShowGuides)
            {
                var halfLineWidth = 10;
                var lineoffset = 5;
                using (var brush = e.RenderTarget.CreateSolidColorBrush(Color.Blue.ToD2DColor()))
                using (var brush2 = e.RenderTarget.CreateSolidColorBrush(Color.Fuchsia.ToD2DColor()))
                using (var brush3 = e.RenderTarget.CreateSolidColorBrush(Color.Orange.ToD2DColor()))
                {
                    // 绘制扫描方向标识
                    if (ShowDirectionGuides)
                    {
                        var nextline = (GetDrawHeight(e.ViewPort.Scale) - lineoffset * 2f) / (ScanLineGroup - 1);
                        var topOffset = -GetDrawHeight(e.ViewPort.Scale) / 2 + lineoffset;
                        for (var i = 0; i < ScanLineGroup; i++)
                        {
                            var lineBrush = i % 2 == 0 ? brush : brush2;

                            var from = new RawVector2(-GetDrawWidth(e.ViewPort.Scale) / 2 + halfLineWidth, topOffset + nextline * i);
                            var to = new RawVector2(GetDrawWidth(e.ViewPort.Scale) / 2 - halfLineWidth, topOffset + nextline * i);

                            e.RenderTarget.DrawLine(from, to, lineBrush);

                            // Same right-pointing arrowhead as the unreversed case in
                            // GraspLineObject.
                            using (var geometry = e.Factory.CreatePathGeometry().OpenAction(sink =>
                            {
                                sink.BeginFigure(to, FigureBegin.Filled);
                                sink.AddLine(new RawVector2(to.X - 10, to.Y - 3));
                                sink.AddLine(new RawVector2(to.X - 10, to.Y + 3));
                                sink.EndFigure(FigureEnd.Closed);

                            }))
                            {
                                e.RenderTarget.FillGeometry(geometry, lineBrush);
                            }
                        }
                    }

                    // 绘制参考线

                    if (ShowGuides)
                    {
                        // Same guide layout as GraspLineObject: six chained segments on x = 0,
                        // each ending in a downward arrowhead filled orange.
                        var guidecount = 6;
                        var nextline = (GetDrawHeight(e.ViewPort.Scale) - lineoffset * 2) / guidecount;
                        var topOffset = -GetDrawHeight(e.ViewPort.Scale) / 2 + lineoffset;
                        for (var i = 0; i < guidecount; i++)
                        {
                            var from = new RawVector2(0, topOffset + nextline * i);
                            var to = new RawVector2(0, topOffset + nextline * (i + 1));
                            e.RenderTarget.DrawLine(brush2, 1, from, to);

                            using (var triangle = e.Factory.CreatePathGeometry().OpenAction(sink =>
                            {
                                sink.BeginFigure(to, FigureBegin.Filled);
                                sink.AddLine(new RawVector2(to.X - 7, to.Y - 10));
                                sink.AddLine(new RawVector2(to.X + 7, to.Y - 10));
                                sink.EndFigure(FigureEnd.Closed);
                            }))
                            {
                                e.RenderTarget.FillGeometry(triangle, brush3);
                            }
                        }
                    }
                }
            }
        }
    }
}
