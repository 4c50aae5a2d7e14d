using System.Collections.Generic;
using System.Drawing;
using SharpDX.Direct2D1;

namespace SysaLix.EasyCanvas
{
    public static class GeometrySinkExtensions
    {
        /// <summary>A closed figure through the points.</summary>
        public static void AddPolygonFigure(this GeometrySink sink, IList<PointF> points, FigureBegin figureBegin)
        {
            sink.BeginFigure(points[0].ToD2DPointF(), figureBegin);
            for (var i = 1; i < points.Count; i++)
            {
                sink.AddLine(points[i].ToD2DPointF());
            }
            sink.EndFigure(FigureEnd.Closed);
        }

        /// <summary>A closed figure along the circle of radius around the origin, from startAngle to endAngle.</summary>
        public static void AddArcFigure(this GeometrySink sink, float radius, float startAngle, float endAngle, FigureBegin figureBegin)
        {
            sink.AddPolygonFigure(GeometryHelper.GetArcPoints(PointF.Empty, radius, startAngle, endAngle), figureBegin);
        }
    }
}
