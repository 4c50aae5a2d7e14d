namespace SysaLix.EVSCore.Shape
{
    /// <summary>A ring around Location between InnerRadius and OuterRadius.</summary>
    public class RenderRing : RenderShape
    {
        public float InnerRadius { get; set; }

        public float OuterRadius { get; set; }
    }
}
