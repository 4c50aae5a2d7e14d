/*
 * A polygon region whose vertices are kept in image coordinates. SetPoints copies them and
 * rebuilds one drag handle per vertex. Location is computed from the bounds rather than stored,
 * and setting it translates every vertex. The geometry is built relative to that centre, so the
 * base class frame can place it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SharpDX.Direct2D1;
using SysaLix.EasyCanvas.Elements;

namespace SysaLix.EasyCanvas.Objects
{
    /// <summary>
    /// A closed polygon through image points, a handle on each vertex. Location is the centre of
    /// its bounds; setting it moves all the points.
    /// </summary>
    public class PolygonObject : RoiObject
    {
        private PointF[] _points = new PointF[0];

        public PointF[] GetPoints()
        {
            // Changes to the returned array do not affect the object.
            return (PointF[])_points.Clone();
        }

        public void SetPoints(PointF[] points)
        {
            // Null is treated as no points, and the input array is copied.
            _points = (PointF[])(points ?? new PointF[0]).Clone();
            InternalTools.Clear();
            for (var i = 0; i < _points.Length; i++)
            {
                // index and start are fresh for each iteration, so each handle's closures refer to
                // their own vertex.
                var index = i;
                var start = PointF.Empty;
                // The drag offset is in view pixels and is divided by the scale before being added
                // to the vertex's start position; e.g. scale 2 with offset (10,0) moves the vertex
                // 5 image units.
                InternalTools.Add(new PointHandle(this)
                {
                    PointFunc = handle => _points[index].ScalePoint(ViewPort.Scale),
                    StartAction = handle => start = _points[index],
                    OffsetAction = handle => _points[index] = start.OffsetPoint(handle.Offset.ScalePoint(1 / ViewPort.Scale)),
                });
            }
        }

        public override PointF Location
        {
            // This is the centre of the axis-aligned bounds, not the vertex average; e.g. (0,0),
            // (4,0), (0,2) gives (2,1).
            get => _points.Length == 0
                ? PointF.Empty
                : GeometryHelper.GetCenter(new PointF(_points.Min(p => p.X), _points.Min(p => p.Y)), new PointF(_points.Max(p => p.X), _points.Max(p => p.Y)));
            set
            {
                var center = Location;
                _points = _points.Select(p => p.OffsetPoint(value.X - center.X, value.Y - center.Y)).ToArray();
            }
        }

        protected override SharpDX.Direct2D1.Geometry CreateGeometry(Factory factory, IViewPort viewPort)
        {
            // Fewer than two points gives no geometry, and the base class skips drawing and
            // hit-testing on null.
            if (_points.Length < 2)
            {
                return null;
            }

            var center = Location;
            // Points are made relative to Location and then scaled, because the frame translates
            // by Location × scale.
            var points = new List<PointF>(_points.Select(p => new PointF(p.X - center.X, p.Y - center.Y).ScalePoint(viewPort.Scale)));
            return factory.CreatePathGeometry().OpenAction(sink => sink.AddPolygonFigure(points, FigureBegin.Filled));
        }
    }
}
