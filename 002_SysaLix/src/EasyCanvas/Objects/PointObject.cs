/*
 * A point region drawn as a plus-shaped cross around Location that scales with the view.
 */
using SharpDX.Direct2D1;
using SharpDX.Mathematics.Interop;

namespace SysaLix.EasyCanvas.Objects
{
    /// <summary>A point at Location, shown as a cross whose arms are Width long.</summary>
    public class PointObject : RoiObject
    {
        public float Width { get; set; } = 5f;

        protected override SharpDX.Direct2D1.Geometry CreateGeometry(Factory factory, IViewPort viewPort)
        {
            // Width is each arm's half-length in image units; at scale 2 the default 5 reaches 10
            // pixels either side.
            var arm = Width * viewPort.Scale;
            return factory.CreatePathGeometry().OpenAction(sink =>
            {
                // There are two open, hollow figures, a horizontal and then a vertical segment, so
                // nothing is filled.
                sink.BeginFigure(new RawVector2(-arm, 0), FigureBegin.Hollow);
                sink.AddLine(new RawVector2(arm, 0));
                sink.EndFigure(FigureEnd.Open);
                sink.BeginFigure(new RawVector2(0, -arm), FigureBegin.Hollow);
                sink.AddLine(new RawVector2(0, arm));
                sink.EndFigure(FigureEnd.Open);
            });
        }
    }
}
