using DevExpress.XtraWaitForm;
using System.Drawing;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    /// <summary>
    /// The wait window SplashScreenManager shows while a long action runs; SetWaitFormCaption
    /// changes its caption.
    /// </summary>
    public class FrmWaiting : WaitForm
    {
        private readonly ProgressPanel progressPanel;

        public FrmWaiting()
        {
            progressPanel = new ProgressPanel { Dock = DockStyle.Fill, Caption = "请稍候", Description = "处理中 ..." };
            Controls.Add(progressPanel);
            ClientSize = new Size(246, 66);
            FormBorderStyle = FormBorderStyle.None;
        }

        public override void SetCaption(string caption)
        {
            progressPanel.Caption = caption;
        }
    }
}
