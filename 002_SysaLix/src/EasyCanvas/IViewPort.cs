using System.Drawing;

namespace SysaLix.EasyCanvas
{
    /// <summary>
    /// Maps image coordinates (real) to the canvas's view coordinates: view = real × Scale + pan.
    /// Objects draw in real × Scale; the canvas adds the pan.
    /// </summary>
    public interface IViewPort
    {
        float Scale { get; }

        PointF ToRealPoint(PointF viewPoint);

        PointF ToViewPoint(PointF realPoint);

        RectangleF ToRealRect(RectangleF viewRect);
    }
}
