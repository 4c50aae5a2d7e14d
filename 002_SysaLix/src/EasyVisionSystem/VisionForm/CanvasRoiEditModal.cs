using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SysaLix.EasyVisionSystem.Notification;
using SysaLix.EVSCore.AlgorithmTools;
using SysaLix.EVSCore.Notification;

namespace SysaLix.EasyVisionSystem.VisionForm
{
    /// <summary>
    /// Base of the region editors that the ROI manager shows over its rows: a title, the editor's
    /// own control and OK/Cancel. OK keeps the edits; Cancel puts back the region as it was opened
    /// and publishes it, so the canvas draws it again.
    /// </summary>
    public abstract class CanvasRoiEditModal : XtraUserControl
    {
        protected CanvasRoiEditModal(IAlgorithmTool algorithmTool, string title, Control editor)
        {
            AlgorithmTool = algorithmTool;
            var btnOK = new SimpleButton { Text = "确定", Dock = DockStyle.Right };
            var btnCancel = new SimpleButton { Text = "取消", Dock = DockStyle.Right };
            var pnlBottomButtons = new Panel { Dock = DockStyle.Bottom, Height = 32 };
            pnlBottomButtons.Controls.Add(btnOK);
            pnlBottomButtons.Controls.Add(btnCancel);
            editor.Dock = DockStyle.Fill;
            Controls.Add(editor);
            Controls.Add(new LabelControl { Text = title, Dock = DockStyle.Top });
            Controls.Add(pnlBottomButtons);
            btnOK.Click += BtnOK_Click;
            btnCancel.Click += BtnCancel_Click;
        }

        public IAlgorithmTool AlgorithmTool { get; set; }

        public CanvasToolInfo RoiDataInfo { get; protected set; }

        /// <summary>Puts back the region as the editor was opened with it.</summary>
        protected abstract void Restore();

        public void BtnOK_Click(object sender, EventArgs e)
        {
            HideModal();
        }

        public void BtnCancel_Click(object sender, EventArgs e)
        {
            HideModal();
            if (RoiDataInfo == null)
                return;
            Restore();
            EventNotificationCenter.Publish(new RoiDataPropertiesChangeEventNotificationData { CanvasToolInfo = RoiDataInfo });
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
