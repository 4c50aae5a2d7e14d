// Stands in for SharpDX.Direct2D1.GeometrySink (SharpDX): writes figures of straight lines into
// a path geometry.
using System;
using System.Collections.Generic;
using System.Drawing;
using SharpDX.Mathematics.Interop;

namespace SharpDX.Direct2D1
{
    public class GeometrySink : IDisposable
    {
        private readonly PathGeometry _geometry;
        private readonly List<PointF> _figure = new List<PointF>();
        private FigureBegin _figureBegin;

        internal GeometrySink(PathGeometry geometry)
        {
            _geometry = geometry;
        }

        public void BeginFigure(RawVector2 startPoint, FigureBegin figureBegin)
        {
            _figure.Clear();
            _figure.Add(new PointF(startPoint.X, startPoint.Y));
            _figureBegin = figureBegin;
        }

        public void AddLine(RawVector2 point)
        {
            _figure.Add(new PointF(point.X, point.Y));
        }

        public void EndFigure(FigureEnd figureEnd)
        {
            if (_figure.Count < 2)
            {
                return;
            }

            var points = _figure.ToArray();
            _geometry.Outline.StartFigure();
            _geometry.Outline.AddLines(points);
            if (figureEnd == FigureEnd.Closed)
            {
                _geometry.Outline.CloseFigure();
            }

            if (_figureBegin == FigureBegin.Filled)
            {
                _geometry.Fill.AddPolygon(points);
            }
        }

        /// <summary>
        /// Close does nothing here, and figures count as soon as EndFigure runs; in Direct2D, Close
        /// ends writing, and the geometry can't be drawn before it is called.
        /// </summary>
        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
