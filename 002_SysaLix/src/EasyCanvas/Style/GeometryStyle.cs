namespace SysaLix.EasyCanvas.Style
{
    /// <summary>How an object or shape is stroked; text is drawn in the stroke colour.</summary>
    public class GeometryStyle
    {
        public StrokeStyle Stroke { get; set; } = new StrokeStyle();

        public GeometryStyle Clone()
        {
            return new GeometryStyle { Stroke = Stroke.Clone() };
        }
    }
}
