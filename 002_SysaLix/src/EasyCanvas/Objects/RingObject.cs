using SharpDX.Direct2D1;

namespace SysaLix.EasyCanvas.Objects
{
    /// <summary>The ring between InnerRadius and Radius around Location; a second handle sets the inner radius.</summary>
    public class RingObject : CircleObject
    {
        public RingObject()
        {
            AddRadiusHandle(() => InnerRadius, value => InnerRadius = value, () => 180f);
        }

        public float InnerRadius { get; set; }

        protected override SharpDX.Direct2D1.Geometry CreateGeometry(Factory factory, IViewPort viewPort)
        {
            return factory.CreatePathGeometry().OpenAction(sink =>
            {
                sink.AddArcFigure(Radius * viewPort.Scale, 0, 360, FigureBegin.Filled);
                // Drawn the other way round, so the inner circle is a hole in the fill.
                sink.AddArcFigure(InnerRadius * viewPort.Scale, 360, 0, FigureBegin.Filled);
            });
        }
    }
}
