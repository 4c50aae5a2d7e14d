using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using SysaLix.EVSCore.Common;
using SysaLix.EVSLib.Project;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    /// <summary>
    /// Registers an image file as a reference image of a flow; the tool editor opens it from its
    /// register button and lists the flow's reference images again on OK. Images are kept as 8-bit
    /// gray or 24-bit colour, the formats a reference image is saved in.
    /// </summary>
    public class FrmReferenceImageRegister : RibbonForm
    {
        private readonly ImageProcessFlowConfig _flow;
        private readonly PictureBox picImage = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Black };
        private readonly SimpleButton btnOpen = new SimpleButton { Text = "打开图像...", Location = new Point(12, 8), Size = new Size(100, 28) };
        private readonly SimpleButton btnOK = new SimpleButton { Text = "确定", Location = new Point(248, 8), Size = new Size(100, 28) };
        private readonly SimpleButton btnCancel = new SimpleButton { Text = "取消", Location = new Point(356, 8), Size = new Size(100, 28), DialogResult = DialogResult.Cancel };
        private Bitmap _image;

        public FrmReferenceImageRegister(ImageProcessFlowConfig flow)
        {
            _flow = flow;
            Text = "注册基准图像";
            ClientSize = new Size(468, 380);
            StartPosition = FormStartPosition.CenterParent;
            var pnlBottomButtons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            pnlBottomButtons.Controls.AddRange(new Control[] { btnOpen, btnOK, btnCancel });
            Controls.Add(picImage);
            Controls.Add(pnlBottomButtons);
            CancelButton = btnCancel;
            btnOpen.Click += BtnOpen_Click;
            btnOK.Click += BtnOK_Click;
        }

        private void BtnOpen_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "图片文件(*.bmp;*.jpeg;*.jpg;*.png)|*.bmp;*.jpeg;*.jpg;*.png" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                var image = ImageUtility.Load8Or24BitmapFromFile(dialog.FileName);
                if (image == null)
                {
                    XtraMessageBox.Show("加载本地图像出错 " + dialog.FileName + "，可能不支持此文件格式", "提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                _image?.Dispose();
                picImage.Image = _image = image;
            }
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            if (_image == null)
            {
                XtraMessageBox.Show("请先打开图像!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            var referenceImage = _flow.CreateReferenceImage();
            referenceImage.BitmapImage = _image;
            _flow.AddReferenceImage(referenceImage);
            // The image now belongs to the flow; the next registration starts empty.
            picImage.Image = _image = null;
            DialogResult = DialogResult.OK;
        }
    }
}
