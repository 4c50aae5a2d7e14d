using System.Drawing;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>A shape a tool hands out to draw its result (the classes are in EVSCore.Shape).</summary>
    public interface IOutputRoiData
    {
        string Id { get; set; }

        string DisplayText { get; set; }

        Color Color { get; set; }

        float Width { get; set; }

        float Height { get; set; }
    }
}
