/*
 * Collects the points of a shape drawn by successive clicks and reports progress through
 * delegates. Click stores the point, counts it in Step (which raises OnStepChanged) and, once
 * CanFinish holds, raises OnFinished and clears the points. Update only records a preview point,
 * and raises OnUpdate only after the first Click. Subclasses can override CanAddClickPoint,
 * CanFinish and Reset.
 */
using SysaLix.EasyCanvas;

namespace SysaLix.EVSLib.Canvas.Component;

/// <summary>
/// 每次绘制1个几何形状：多点击形状所需要的相关操作
/// </summary>
public class MultiClick
{
    private int _step;

    public MultiClick() { }

    /// <summary>
    /// With totalStep 0 or less, the point count never finishes the shape; only OnCanFinish can.
    /// </summary>
    public MultiClick(int totalStep) : this()
    {
        TotalStep = totalStep;
    }

    public virtual PointF PreviewPoint { get; protected set; }
    public virtual PointF LastPoint { get; protected set; }
    /// <summary>
    /// 步骤数
    /// </summary>
    public int TotalStep { get; protected set; }
    public virtual bool IsCreating { get; protected set; }
    public int Step
    {
        get { return _step; }
        private set
        {
            if (_step == value)
            {
                return;
            }
            _step = value;
            OnStepChanged(this);
        }
    }

    public IReadOnlyList<PointF> ClickPoints => _clickPoints;

    private readonly List<PointF> _clickPoints = new List<PointF>();
    /// <summary>
    /// 点击完成之后的操作
    /// </summary>
    public Action<MultiClick> OnStepChanged { get; set; }
    public Func<bool> OnCanFinish { get; set; }
    public Action<MultiClick> OnFinished { get; set; }
    public Action<MultiClick> OnUpdate { get; set; }

    protected virtual bool CanFinish()
    {
        // With TotalStep 2, the second accepted click makes the count 2 and finishes the shape.
        return (TotalStep > 0 && _clickPoints.Count == TotalStep) || OnCanFinish?.Invoke() == true;
    }
    protected virtual bool CanAddClickPoint(PointF previewPoint)
    {
        return true;
    }

    public void Click(PointF point)
    {
        IsCreating = true;
        PreviewPoint = point;
        if (CanAddClickPoint(PreviewPoint))
        {
            _clickPoints.Add(PreviewPoint);
            LastPoint = PreviewPoint;
            // The Step setter calls OnStepChanged, which must not be null.
            Step++;
        }
        // Checked even when the point was refused, so OnCanFinish can end the shape on any click.
        if (CanFinish())
        {
            OnFinished(this);
            Reset();
        }
    }

    public void Update(PointF point)
    {
        PreviewPoint = point;
        if (!IsCreating)
        {
            return;
        }
        OnUpdate?.Invoke(this);
    }

    /// <summary>
    /// Step is zeroed before the points are cleared, so an OnStepChanged handler still sees the old
    /// points.
    /// </summary>
    protected virtual void Reset()
    {
        Step = 0;
        _clickPoints.Clear();
    }
}
