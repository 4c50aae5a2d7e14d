/*
 * Plain result struct holding a success flag, a message, a pixel length and two points.
 */
using System.Drawing;

namespace SysaLix.EVSLib.Common
{
    public struct GetPixelLengthResult
    {
        public bool sucess;
        public string message;
        public float pixelLength;
        public PointF p1, p2;
    }
}
