/*
 * Covers a parent form with a borderless, topmost, semi-transparent form that has a centered
 * progress panel and a bottom Cancel button. ShowOverlay(Form) stores the parent and subscribes to
 * its SizeChanged, so the overlay is resized and moved along with it. The Point overload sizes,
 * places and shows the form, guarded by isRunning. HideOverlay clears isRunning and drops the
 * subscription. Cancel raises AfterCancelHandler before hiding.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraWaitForm;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    public class FrmCanvasOverlay : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        Form _parentForm;
        /// <summary>
        /// Set to true when ShowOverlay completes and to false by HideOverlay; because both check
        /// it first, a second show does not reposition and a second hide does nothing.
        /// </summary>
        public bool isRunning { get; set; }
        private System.ComponentModel.IContainer components = null;
        private FlowLayoutPanel flowLayoutPanel1;
        private ProgressBar progressBar1;
        private Label label1;
        private DevExpress.XtraWaitForm.ProgressPanel waitingProcess;
        private PanelControl pnlBottomButtons;
        private SimpleButton btnCancel;
        public event EventHandler AfterCancelHandler;

        public FrmCanvasOverlay()
        {
            InitializeComponent();
            

        }
        /// <summary>
        /// Re-reads the parent's current location and size on each resize, so moving the parent
        /// without resizing does not update the overlay.
        /// </summary>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            if (_parentForm == null) return;
            UpdateOverlayPosition(_parentForm.Location, _parentForm.Width, _parentForm.Height);
        }
        public void ShowOverlay(Form parentForm)
        {
            if (parentForm == null) return;
            _parentForm = parentForm;

            // Subscribe to the SizeChanged event of the parent form
            _parentForm.SizeChanged += OnSizeChanged;

            var rect = parentForm.RectangleToClient(parentForm.ClientRectangle);
            this.ShowOverlay(parentForm.Location, parentForm.Width, parentForm.Height);
        }
        /// <summary>
        /// 在窗体显示遮罩层
        /// </summary>
        public void ShowOverlay(Point location, int width, int height)
        {
            if (isRunning) return;
            this.FormBorderStyle = FormBorderStyle.None;
            this.UpdateOverlayPosition(location, width, height);
            this.TopMost = true;
            this.Show();
            // Opacity is raised to 0.65 only after Show; HideOverlay sets it to 0 before hiding.
            this.Opacity = 0.65;
            isRunning = true;
            
        }
        private void UpdateOverlayPosition(Point location, int width, int height)
        {
            this.Width = width;
            this.Height = height;
            this.Location = location;
            // Centers the panel in the client area; with the designer width of 434 and a 314-wide
            // panel, Left is (434 - 314) / 2 = 60.
            waitingProcess.Left = (this.ClientSize.Width - waitingProcess.Width) / 2;
            waitingProcess.Top = (this.ClientSize.Height - waitingProcess.Height) / 2;
        }

        public void HideOverlay()
        {
            if (isRunning)
            {
                // Null when only the Point overload was used, since that path never sets the
                // parent.
                if (_parentForm != null)
                {
                    // Unsubscribe from events
                    _parentForm.SizeChanged -= OnSizeChanged;
                }
                this.Opacity = 0;
                isRunning = false;
                this.Hide();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Handlers run while isRunning is still true; the overlay hides only after they all
            // return.
            OnAfterCancelHandler();
            HideOverlay();
        }

        protected virtual void OnAfterCancelHandler()
        {
            AfterCancelHandler?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer's component container, if one exists, before the base form
            // cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.waitingProcess = new DevExpress.XtraWaitForm.ProgressPanel();
            this.pnlBottomButtons = new DevExpress.XtraEditors.PanelControl();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).BeginInit();
            this.pnlBottomButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // waitingProcess
            // 
            this.waitingProcess.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.waitingProcess.Appearance.BackColor = System.Drawing.Color.Brown;
            this.waitingProcess.Appearance.ForeColor = System.Drawing.Color.White;
            this.waitingProcess.Appearance.Options.UseBackColor = true;
            this.waitingProcess.Appearance.Options.UseForeColor = true;
            this.waitingProcess.AppearanceCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
            this.waitingProcess.AppearanceCaption.ForeColor = System.Drawing.Color.White;
            this.waitingProcess.AppearanceCaption.Options.UseFont = true;
            this.waitingProcess.AppearanceCaption.Options.UseForeColor = true;
            this.waitingProcess.AppearanceDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.waitingProcess.AppearanceDescription.ForeColor = System.Drawing.Color.White;
            this.waitingProcess.AppearanceDescription.Options.UseFont = true;
            this.waitingProcess.AppearanceDescription.Options.UseForeColor = true;
            this.waitingProcess.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Office2003;
            this.waitingProcess.Caption = "请在左侧区域绘制ROI";
            this.waitingProcess.Cursor = System.Windows.Forms.Cursors.No;
            this.waitingProcess.Description = "";
            this.waitingProcess.ImageHorzOffset = 20;
            this.waitingProcess.Location = new System.Drawing.Point(62, 166);
            this.waitingProcess.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.waitingProcess.Name = "waitingProcess";
            this.waitingProcess.Size = new System.Drawing.Size(314, 161);
            this.waitingProcess.TabIndex = 3;
            this.waitingProcess.Text = "progressPanel1";
            // 
            // pnlBottomButtons
            // 
            this.pnlBottomButtons.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(88)))), ((int)(((byte)(88)))), ((int)(((byte)(88)))));
            this.pnlBottomButtons.Appearance.Options.UseBackColor = true;
            this.pnlBottomButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlBottomButtons.Controls.Add(this.btnCancel);
            this.pnlBottomButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottomButtons.Location = new System.Drawing.Point(0, 523);
            this.pnlBottomButtons.Name = "pnlBottomButtons";
            this.pnlBottomButtons.Padding = new System.Windows.Forms.Padding(100, 5, 100, 60);
            this.pnlBottomButtons.Size = new System.Drawing.Size(434, 109);
            this.pnlBottomButtons.TabIndex = 4;
            // 
            // btnCancel
            // 
            this.btnCancel.Appearance.BackColor = System.Drawing.Color.Firebrick;
            this.btnCancel.Appearance.BackColor2 = System.Drawing.Color.Brown;
            this.btnCancel.Appearance.BorderColor = System.Drawing.Color.Brown;
            this.btnCancel.Appearance.ForeColor = System.Drawing.Color.White;
            this.btnCancel.Appearance.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
            this.btnCancel.Appearance.Options.UseBackColor = true;
            this.btnCancel.Appearance.Options.UseBorderColor = true;
            this.btnCancel.Appearance.Options.UseForeColor = true;
            this.btnCancel.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnCancel.Location = new System.Drawing.Point(100, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(234, 44);
            this.btnCancel.TabIndex = 0;
            this.btnCancel.Text = "取消";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // CanvasOverlay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 632);
            this.ControlBox = false;
            this.Controls.Add(this.pnlBottomButtons);
            this.Controls.Add(this.waitingProcess);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CanvasOverlay";
            this.Opacity = 0.1D;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "LoadingOverlay";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.pnlBottomButtons)).EndInit();
            this.pnlBottomButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
