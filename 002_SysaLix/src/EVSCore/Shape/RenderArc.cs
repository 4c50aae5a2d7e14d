namespace SysaLix.EVSCore.Shape
{
    /// <summary>An arc of the circle around Location, from StartAngle over EndAngle degrees.</summary>
    public class RenderArc : RenderShape
    {
        public float Radius { get; set; }

        public float StartAngle { get; set; }

        public float EndAngle { get; set; }
    }
}
