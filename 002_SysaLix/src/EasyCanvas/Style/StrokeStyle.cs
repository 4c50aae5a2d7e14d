using System.Drawing;

namespace SysaLix.EasyCanvas.Style
{
    /// <summary>The stroke of a style: colour, dash pattern and width in view pixels.</summary>
    public class StrokeStyle
    {
        public Color Color { get; set; } = Color.Lime;

        public LineStyle LineStyle { get; set; } = LineStyle.Solid;

        public float StrokeWidth { get; set; } = 1f;

        public StrokeStyle Clone()
        {
            return (StrokeStyle)MemberwiseClone();
        }
    }
}
