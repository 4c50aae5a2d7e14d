using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SysaLix.EasyVisionSystem.Notification;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.GraspRoi;
using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.VisionForm
{
    /// <summary>
    /// Editor of a polygon ROI: one grid row per vertex (X, Y); each edit is written into the
    /// polygon and published so the canvas redraws it. Cancel restores the vertices it opened with.
    /// </summary>
    public class CanvasPolyRoiEdit : CanvasRoiEditModal
    {
        private readonly DataGridView gridPoints;
        private PointF[] _clonedPoints;
        private bool _isFilling;

        public CanvasPolyRoiEdit(IAlgorithmTool algorithmTool) : this(algorithmTool, new DataGridView { AllowUserToAddRows = false })
        {
        }

        private CanvasPolyRoiEdit(IAlgorithmTool algorithmTool, DataGridView grid) : base(algorithmTool, "多边形顶点", grid)
        {
            gridPoints = grid;
            gridPoints.Columns.Add("X", "X");
            gridPoints.Columns.Add("Y", "Y");
            gridPoints.CellValueChanged += GridPoints_CellValueChanged;
        }

        public void InitGridData(CanvasToolInfo canvasToolInfo)
        {
            if (!(canvasToolInfo?.RoiData is SetPolygonRoi polygonRoi))
                return;
            RoiDataInfo = canvasToolInfo;
            _clonedPoints = polygonRoi.Points.ToArray();
            _isFilling = true;
            gridPoints.Rows.Clear();
            foreach (var point in polygonRoi.Points)
            {
                gridPoints.Rows.Add(point.X, point.Y);
            }
            _isFilling = false;
        }

        private void GridPoints_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_isFilling || !(RoiDataInfo?.RoiData is SetPolygonRoi polygonRoi))
                return;
            // A cell that does not hold a number keeps the vertex's previous value.
            polygonRoi.Points = gridPoints.Rows.Cast<DataGridViewRow>().Select((row, i) => new PointF(
                float.TryParse(Convert.ToString(row.Cells[0].Value), out var x) ? x : polygonRoi.Points[i].X,
                float.TryParse(Convert.ToString(row.Cells[1].Value), out var y) ? y : polygonRoi.Points[i].Y)).ToArray();
            EventNotificationCenter.Publish(new RoiDataPropertiesChangeEventNotificationData { CanvasToolInfo = RoiDataInfo });
        }

        protected override void Restore()
        {
            ((SetPolygonRoi)RoiDataInfo.RoiData).Points = _clonedPoints;
        }
    }
}
