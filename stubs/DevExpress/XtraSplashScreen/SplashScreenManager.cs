// Stands in for DevExpress.XtraSplashScreen.SplashScreenManager (DevExpress WinForms): shows one wait
// form of a given type over a parent form while work runs, and closes it.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraWaitForm;

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager
    {
        private static SplashScreenManager _default;
        private Form _form;

        private SplashScreenManager()
        {
        }

        /// <summary>The manager of the wait form that is showing, or null.</summary>
        public static SplashScreenManager Default => _default;

        public static void ShowForm(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut, bool throwExceptionIfAlreadyOpened)
        {
            if (_default != null)
            {
                if (throwExceptionIfAlreadyOpened)
                {
                    throw new InvalidOperationException("A wait form is already shown.");
                }
                return;
            }
            // Unlike DevExpress, which runs the wait form on a thread of its own, this stub
            // creates and shows the form on the caller's thread, so while the caller's work blocks
            // that thread the form is redrawn only by the Refresh calls; useFadeIn and useFadeOut
            // are ignored.
            var form = (Form)Activator.CreateInstance(splashFormType);
            form.StartPosition = FormStartPosition.Manual;
            form.ShowInTaskbar = false;
            form.TopMost = true;
            if (parentForm != null)
            {
                form.Location = new Point(
                    parentForm.Left + (parentForm.Width - form.Width) / 2,
                    parentForm.Top + (parentForm.Height - form.Height) / 2);
                form.Show(parentForm);
            }
            else
            {
                form.Show();
            }
            form.Refresh();
            _default = new SplashScreenManager { _form = form };
        }

        public static void CloseForm(bool throwExceptionIfAlreadyClosed)
        {
            if (_default == null)
            {
                if (throwExceptionIfAlreadyClosed)
                {
                    throw new InvalidOperationException("No wait form is shown.");
                }
                return;
            }
            var form = _default._form;
            _default = null;
            form.Close();
            form.Dispose();
        }

        public void SetWaitFormCaption(string caption)
        {
            if (_form is WaitForm waitForm)
            {
                waitForm.SetCaption(caption);
            }
            else
            {
                _form.Text = caption;
            }
            _form.Refresh();
        }
    }
}
