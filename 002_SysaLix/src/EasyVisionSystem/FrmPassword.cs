using DevExpress.XtraEditors;
using SysaLix.EVSLib.Settings;
using System;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    /// <summary>
    /// Asks for the password kept in the settings; OK only when it matches.
    /// </summary>
    public class FrmPassword : Form
    {
        private readonly TextBox txtPassword = new TextBox { UseSystemPasswordChar = true, Left = 12, Top = 12, Width = 200 };
        private readonly SimpleButton btnOK = new SimpleButton { Text = "确定", Left = 12, Top = 44, Width = 96 };
        private readonly SimpleButton btnCancel = new SimpleButton { Text = "取消", Left = 116, Top = 44, Width = 96, DialogResult = DialogResult.Cancel };

        public FrmPassword()
        {
            Text = "密码";
            ClientSize = new System.Drawing.Size(224, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Controls.AddRange(new Control[] { txtPassword, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            btnOK.Click += BtnOK_Click;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            if (txtPassword.Text != (AppSetting.Instance.Password ?? string.Empty))
            {
                XtraMessageBox.Show("密码错误", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                txtPassword.SelectAll();
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
