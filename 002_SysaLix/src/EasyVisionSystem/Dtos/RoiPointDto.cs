using System.Drawing;

namespace SysaLix.EasyVisionSystem.Dtos
{
    /// <summary>
    /// Roi元素节点结构体
    /// </summary>
    public class RoiPointDto
    {
        /// <summary>
        /// 点位置
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// x坐标
        /// </summary>
        public float X { get; set; }
        /// <summary>
        /// y坐标
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// A new PointF is built from X and Y on each read, so changing the returned point does not
        /// change this object.
        /// </summary>
        public virtual PointF Point => new PointF(X, Y);

        /// <summary>
        /// 构造方法
        /// </summary>
        public RoiPointDto(int i, float x, float y)
        {
            // Index gives the node's position within its ROI. The order of nodes matters for
            // shapes built from points.
            Index = i;
            X = x;
            Y = y;
        }
    }
}
