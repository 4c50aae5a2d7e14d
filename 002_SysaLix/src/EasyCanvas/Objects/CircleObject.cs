using System.Drawing;
using SharpDX.Direct2D1;

namespace SysaLix.EasyCanvas.Objects
{
    /// <summary>A circle of Radius around Location, with a handle on its right that sets the radius.</summary>
    public class CircleObject : RoiObject
    {
        public CircleObject()
        {
            AddRadiusHandle(() => Radius, value => Radius = value, () => 0f);
        }

        public float Radius { get; set; }

        protected override SharpDX.Direct2D1.Geometry CreateGeometry(Factory factory, IViewPort viewPort)
        {
            return factory.CreatePathGeometry().OpenAction(sink => sink.AddArcFigure(Radius * viewPort.Scale, 0, 360, FigureBegin.Filled));
        }
    }
}
