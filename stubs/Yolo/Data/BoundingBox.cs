// Stand-in for the detection result of the SysaLix.AI.Yolo engine (see YoloDetector).
using System.Drawing;

namespace SysaLix.AI.Yolo.Data
{
    public class BoundingBox
    {
        /// <summary>The box in model-input pixels.</summary>
        public Rectangle Bounds { get; set; }

        public float Confidence { get; set; }

        public ObjectClass Class { get; set; }
    }
}
