using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using SysaLix.EVSLib.Settings;
using System;
using System.Windows.Forms;

namespace SysaLix.EasyVisionSystem
{
    /// <summary>
    /// Asks for the password kept in the settings; OK only when it is the same.
    /// </summary>
    public partial class FrmPassword : RibbonForm
    {
        public FrmPassword()
        {
            InitializeComponent();
            btnOK.Click += BtnOK_Click;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            if (txtPassword.Text != (AppSetting.Instance.Password ?? string.Empty))
            {
                XtraMessageBox.Show("密码错误!", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtPassword.SelectAll();
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
