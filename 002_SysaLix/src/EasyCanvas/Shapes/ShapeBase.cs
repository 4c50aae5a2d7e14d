using System;
using SysaLix.EasyCanvas.Style;

namespace SysaLix.EasyCanvas.Shapes
{
    /// <summary>A drawing aid at image coordinates: no handles, no hit-test.</summary>
    public abstract class ShapeBase : IPaint, IDisposable
    {
        public GeometryStyle Style { get; set; } = new GeometryStyle();

        public abstract void Paint(PaintContext e);

        public virtual void Dispose()
        {
        }
    }
}
