// Stand-in for the class of a detection of the SysaLix.AI.Yolo engine (see YoloDetector).
namespace SysaLix.AI.Yolo.Data
{
    public class ObjectClass
    {
        public string Name { get; set; }
    }
}
