namespace SysaLix.EVSLib.Canvas
{
    /// <summary>Marks the canvas objects of grasp regions (line, point and circle grasping).</summary>
    public interface IGraspRoi
    {
    }
}
