using System.Drawing;
using SysaLix.EVSCore.AlgorithmTools;

namespace SysaLix.EVSCore.Shape
{
    /// <summary>
    /// Common part of the shapes a tool hands out for drawing its result. Location is the shape's
    /// centre (a line's start); Width and Height its size, Angle its rotation in degrees. An empty
    /// Color leaves the choice to the renderer.
    /// </summary>
    public abstract class RenderShape : IOutputRoiData
    {
        public string Id { get; set; }

        public string DisplayText { get; set; }

        public Color Color { get; set; } = Color.Empty;

        public float StrokeWidth { get; set; } = 1f;

        public PointF Location { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public float Angle { get; set; }

        public float CenterX => Location.X;

        public float CenterY => Location.Y;
    }
}
