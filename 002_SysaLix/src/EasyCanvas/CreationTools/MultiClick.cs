using System.Collections.Generic;
using System.Drawing;

namespace SysaLix.EasyCanvas.CreationTools
{
    /// <summary>
    /// Creates an object from TotalStep clicks (view coordinates): each click adds a point and
    /// raises OnStepChanged; mouse moves update PreviewPoint; the last click creates the object
    /// and adds it to the canvas.
    /// </summary>
    public abstract class MultiClick : ToolBase, IPaint
    {
        private readonly List<PointF> _clickPoints = new List<PointF>();

        public abstract int TotalStep { get; }

        public int Step => _clickPoints.Count;

        public IList<PointF> ClickPoints => _clickPoints;

        public PointF PreviewPoint { get; private set; }

        protected abstract void OnStepChanged(int step);

        protected abstract void PaintGeometry(PaintContext paintContext);

        protected abstract void OnUpdate(IViewPort viewPort);

        protected abstract RoiObject CreateRoiObject();

        public override bool MouseDown(CanvasMouseEventArgs e)
        {
            PreviewPoint = e.Location;
            _clickPoints.Add(e.Location);
            OnStepChanged(Step);
            if (Step >= TotalStep)
            {
                Canvas.AddCreatedObject(CreateRoiObject());
                _clickPoints.Clear();
            }
            Canvas.Invalidate();
            return true;
        }

        public override bool MouseMove(CanvasMouseEventArgs e)
        {
            PreviewPoint = e.Location;
            if (Step > 0)
            {
                OnUpdate(Canvas.ViewPort);
                Canvas.Invalidate();
            }
            return true;
        }

        public void Paint(PaintContext e)
        {
            PaintGeometry(e);
        }
    }
}
