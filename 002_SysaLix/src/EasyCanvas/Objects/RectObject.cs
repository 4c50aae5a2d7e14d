using System.Drawing;
using SharpDX.Direct2D1;
using SysaLix.EasyCanvas.Elements;

namespace SysaLix.EasyCanvas.Objects
{
    /// <summary>
    /// A rectangle of Width × Height around Location, turned by Angle. A handle on each corner
    /// resizes it with the opposite corner fixed; a handle above the top edge turns it when
    /// EnableRotation is on.
    /// </summary>
    public class RectObject : RoiObject
    {
        private readonly PointHandle _rotationHandle;

        public RectObject()
        {
            foreach (var corner in new[] { new PointF(-1, -1), new PointF(1, -1), new PointF(1, 1), new PointF(-1, 1) })
            {
                AddCornerHandle(corner);
            }

            var start = PointF.Empty;
            _rotationHandle = new PointHandle(this)
            {
                PointFunc = handle => ToDrawPoint(new PointF(0, -Height / 2 - RotationHandleDistance / ViewPort.Scale)),
                StartAction = handle => start = handle.PointFunc(handle),
                OffsetAction = handle => Angle = GeometryHelper.GetAngle(Location.ScalePoint(ViewPort.Scale), start.OffsetPoint(handle.Offset)) + 90,
            };
            InternalTools.Add(_rotationHandle);
        }

        /// <summary>How far above the top edge the rotation handle sits, in view pixels.</summary>
        private const float RotationHandleDistance = 20f;

        public float Width { get; set; }

        public float Height { get; set; }

        public float Angle { get; set; }

        public bool EnableRotation
        {
            get => _rotationHandle.Visible;
            set => _rotationHandle.Visible = value;
        }

        protected override float Rotation => Angle;

        public float GetDrawWidth(float scale) => Width * scale;

        public float GetDrawHeight(float scale) => Height * scale;

        protected override SharpDX.Direct2D1.Geometry CreateGeometry(Factory factory, IViewPort viewPort)
        {
            var halfWidth = GetDrawWidth(viewPort.Scale) / 2;
            var halfHeight = GetDrawHeight(viewPort.Scale) / 2;
            return factory.CreatePathGeometry().OpenAction(sink =>
            {
                sink.BeginFigure(new PointF(-halfWidth, -halfHeight).ToD2DPointF(), FigureBegin.Filled);
                sink.AddLine(new PointF(halfWidth, -halfHeight).ToD2DPointF());
                sink.AddLine(new PointF(halfWidth, halfHeight).ToD2DPointF());
                sink.AddLine(new PointF(-halfWidth, halfHeight).ToD2DPointF());
                sink.EndFigure(FigureEnd.Closed);
            });
        }

        protected virtual void OnChangeSizeBegin()
        {
        }

        protected virtual void OnChangeSizeEnd()
        {
        }

        /// <summary>A point of the rectangle's frame (image units from Location) in draw coordinates.</summary>
        private PointF ToDrawPoint(PointF local)
        {
            return Location.OffsetPoint(GeometryHelper.RotateVector(local, Angle)).ScalePoint(ViewPort.Scale);
        }

        /// <summary>The handle on the corner (sx·Width/2, sy·Height/2); sx, sy are ±1.</summary>
        private void AddCornerHandle(PointF corner)
        {
            float lastWidth = 0, lastHeight = 0;
            var lastLocation = PointF.Empty;
            InternalTools.Add(new PointHandle(this)
            {
                PointFunc = handle => ToDrawPoint(new PointF(corner.X * Width / 2, corner.Y * Height / 2)),
                StartAction = handle =>
                {
                    lastWidth = Width;
                    lastHeight = Height;
                    lastLocation = Location;
                    OnChangeSizeBegin();
                },
                OffsetAction = handle =>
                {
                    // The mouse move in the rectangle's own frame, in image units.
                    var move = GeometryHelper.RotateVector(handle.Offset.ScalePoint(1 / ViewPort.Scale), -Angle);
                    Width = System.Math.Abs(lastWidth + corner.X * move.X);
                    Height = System.Math.Abs(lastHeight + corner.Y * move.Y);
                    Location = lastLocation.OffsetPoint(GeometryHelper.RotateVector(move.ScalePoint(0.5f), Angle));
                },
                EndAction = handle => OnChangeSizeEnd(),
            });
        }
    }
}
