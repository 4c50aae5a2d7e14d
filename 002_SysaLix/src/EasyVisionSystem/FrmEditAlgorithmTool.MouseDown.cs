/*
 * Starts a window drag when the mouse is pressed, unless the right-hand form is showing, and
 * checks tool entries against the current tool's code.
 */
using SysaLix.EVSCore.AlgorithmTools;

namespace SysaLix.EasyVisionSystem
{
    public partial class FrmEditAlgorithmTool : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        private void FrmEditAlgorithmTool_MouseDown(object sender, System.Windows.Forms.MouseEventArgs args)
        {
            if (_isRightFormVisible)
            {
                return;
            }
            SysaLix.AppUtils.WinFormUtil.DragMoveEventHandler.Invoke(this.Handle, args);
        }

        /// <summary>
        /// Entries match on Code alone.
        /// </summary>
        bool SameCode(AlgorithmToolInfo x) =>
            x.Code == AlgorithmTool.Code;
    }
}
