using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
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
    public class CanvasPolyRoiEdit : XtraUserControl
    {
        private readonly DataGridView gridPoints = new DataGridView();
        private readonly SimpleButton btnOK = new SimpleButton { Text = "确定", Dock = DockStyle.Right };
        private readonly SimpleButton btnCancel = new SimpleButton { Text = "取消", Dock = DockStyle.Right };
        private PointF[] _clonedPoints;
        private bool _isFilling;

        public IAlgorithmTool AlgorithmTool { get; set; }

        public CanvasToolInfo RoiDataInfo { get; set; }

        public CanvasPolyRoiEdit(IAlgorithmTool algorithmTool)
        {
            AlgorithmTool = algorithmTool;
            gridPoints.Dock = DockStyle.Fill;
            gridPoints.AllowUserToAddRows = false;
            gridPoints.Columns.Add("X", "X");
            gridPoints.Columns.Add("Y", "Y");
            gridPoints.CellValueChanged += GridPoints_CellValueChanged;
            var pnlBottomButtons = new Panel { Dock = DockStyle.Bottom, Height = 32 };
            pnlBottomButtons.Controls.Add(btnOK);
            pnlBottomButtons.Controls.Add(btnCancel);
            Controls.Add(gridPoints);
            Controls.Add(new LabelControl { Text = "多边形顶点", Dock = DockStyle.Top });
            Controls.Add(pnlBottomButtons);
            btnOK.Click += BtnOK_Click;
            btnCancel.Click += BtnCancel_Click;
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

        public void BtnOK_Click(object sender, EventArgs e)
        {
            HideModal();
        }

        public void BtnCancel_Click(object sender, EventArgs e)
        {
            HideModal();
            if (RoiDataInfo?.RoiData is SetPolygonRoi polygonRoi && _clonedPoints != null)
            {
                polygonRoi.Points = _clonedPoints;
                EventNotificationCenter.Publish(new RoiDataPropertiesChangeEventNotificationData { CanvasToolInfo = RoiDataInfo });
            }
        }

        public void ShowModal()
        {
            BringToFront();
            Visible = true;
            Dock = DockStyle.Fill;
        }

        public void HideModal()
        {
            SendToBack();
            Visible = false;
            Dock = DockStyle.None;
        }
    }
}
