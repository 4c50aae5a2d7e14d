namespace SysaLix.EVSCore.Shape
{
    /// <summary>An ellipse given by its centre, axes (Width, Height) and rotation (degrees).</summary>
    public class RenderEllipse : RenderShape
    {
    }
}
