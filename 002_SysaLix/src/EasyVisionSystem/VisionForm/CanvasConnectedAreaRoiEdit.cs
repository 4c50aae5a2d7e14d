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
    /// Editor of a connected-area ROI: its tracing settings (gray tolerance, point interval, merge
    /// error, offset). Each change traces the region again from its seed point, as a finished
    /// drawing is traced (RoiToolDrawFinished). Cancel restores the settings and the polygon.
    /// </summary>
    public class CanvasConnectedAreaRoiEdit : CanvasRoiEditModal
    {
        private readonly NumericUpDown spinGrayTolerance = new NumericUpDown { Maximum = 255 };
        private readonly NumericUpDown spinPointsInterval = new NumericUpDown { Minimum = 1, Maximum = 100 };
        private readonly NumericUpDown spinMergeError = new NumericUpDown { Maximum = 100, DecimalPlaces = 1 };
        private readonly NumericUpDown spinOffset = new NumericUpDown { Minimum = -100, Maximum = 100, DecimalPlaces = 1 };
        private ConnectedAreaParams _clonedParams;
        private PointF[] _clonedPoints;
        private bool _isFilling;

        public CanvasConnectedAreaRoiEdit(IAlgorithmTool algorithmTool) : this(algorithmTool, new TableLayoutPanel { ColumnCount = 2 })
        {
        }

        private CanvasConnectedAreaRoiEdit(IAlgorithmTool algorithmTool, TableLayoutPanel table) : base(algorithmTool, "连通区域", table)
        {
            foreach (var (caption, spin) in new[] { ("灰度容差", spinGrayTolerance), ("点间隔", spinPointsInterval), ("合并误差", spinMergeError), ("偏移", spinOffset) })
            {
                table.Controls.Add(new LabelControl { Text = caption });
                table.Controls.Add(spin);
                spin.ValueChanged += Spin_ValueChanged;
            }
        }

        /// <summary>The image is traced by the ROI manager, which holds it; only the region is kept here.</summary>
        public void InitData(CanvasToolInfo canvasToolInfo, Bitmap image)
        {
            if (canvasToolInfo?.ConnectedAreaParams == null || !(canvasToolInfo.RoiData is SetPolygonRoi polygonRoi))
                return;
            RoiDataInfo = canvasToolInfo;
            var p = canvasToolInfo.ConnectedAreaParams;
            _clonedParams = new ConnectedAreaParams(p.Location, p.GrayTolerance, p.PointsInterval, p.MergeError, p.Offset);
            _clonedPoints = polygonRoi.Points.ToArray();
            _isFilling = true;
            spinGrayTolerance.Value = p.GrayTolerance;
            spinPointsInterval.Value = Math.Max(1, p.PointsInterval);
            spinMergeError.Value = (decimal)p.MergeError;
            spinOffset.Value = (decimal)p.Offset;
            _isFilling = false;
        }

        private void Spin_ValueChanged(object sender, EventArgs e)
        {
            if (_isFilling || RoiDataInfo?.ConnectedAreaParams == null)
                return;
            var seed = RoiDataInfo.ConnectedAreaParams.Location;
            RoiDataInfo.ConnectedAreaParams = new ConnectedAreaParams(seed, (int)spinGrayTolerance.Value, (int)spinPointsInterval.Value, (float)spinMergeError.Value, (float)spinOffset.Value);
            // The trace starts from the region's Location, which the polygon moved to its centre.
            RoiDataInfo.RoiData.Location = seed;
            EventNotificationCenter.Publish(new RoiToolDrawFinishedEventNotificationData { AlgorithmTool = AlgorithmTool, CanvasToolInfo = RoiDataInfo });
            EventNotificationCenter.Publish(new RoiDataPropertiesChangeEventNotificationData { CanvasToolInfo = RoiDataInfo });
        }

        protected override void Restore()
        {
            RoiDataInfo.ConnectedAreaParams = _clonedParams;
            ((SetPolygonRoi)RoiDataInfo.RoiData).Points = _clonedPoints;
        }
    }
}
