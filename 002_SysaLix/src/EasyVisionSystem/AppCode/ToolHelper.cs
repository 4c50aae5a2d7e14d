/*
 * Maps a CanvasToolType to a new, unconfigured RoiObject for drawing on the canvas; each call
 * builds a fresh instance.
 */
using SysaLix.EasyCanvas;
using SysaLix.EasyCanvas.Objects;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSLib.Canvas;

namespace SysaLix.EasyVisionSystem.AppCode
{
    public static class ToolHelper
    {
        /// <summary>
        /// 创建绘图工具
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static RoiObject CreateToolItem(CanvasToolType type)
        {
            switch (type)
            {
                case CanvasToolType.GraspLine: return new GraspLineObject();
                case CanvasToolType.GraspPoint: return new GraspPointObject();
                case CanvasToolType.GraspCircle: return new GraspCircleObject();
                case CanvasToolType.RectMask: return new RectMask();
                case CanvasToolType.DirectedRect: return new DirectedRect();
                // FixedSizeRect and RotatedRect both create RectObject and differ only in
                // EnableRotation.
                case CanvasToolType.FixedSizeRect: return new RectObject() { EnableRotation = false };
                case CanvasToolType.RotatedRect: return new RectObject() { EnableRotation = true };
                case CanvasToolType.Line: return new LineObject();
                case CanvasToolType.Circle: return new CircleObject();
                case CanvasToolType.Ellipse: return new EllipseObject();
                case CanvasToolType.Point: return new PointObject();
                case CanvasToolType.Polygon: return new PolygonObject();
                // ConnectedArea and Quadrangle both get a plain PolygonObject, as Polygon does, so
                // the returned type alone does not tell these three apart.
                case CanvasToolType.ConnectedArea: return new PolygonObject();
                case CanvasToolType.Sector: return new SectorObject();
                case CanvasToolType.Ring: return new RingObject();
                case CanvasToolType.Text: return new StringObject();
                case CanvasToolType.Quadrangle: return new PolygonObject();
                // Any other enum value returns null, so callers must check the result before using
                // it.
                default: return null;
            }
        }
    }
}
