// Stands in for DevExpress.XtraWaitForm.WaitForm (DevExpress WinForms): the base of a wait window
// that SplashScreenManager shows; SetCaption changes its caption.
using System.Windows.Forms;

namespace DevExpress.XtraWaitForm
{
    public class WaitForm : Form
    {
        public virtual void SetCaption(string caption)
        {
            Text = caption;
        }
    }
}
