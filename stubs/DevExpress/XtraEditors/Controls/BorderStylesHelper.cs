// Part of the DevExpress stand-in: maps DevExpress border styles onto WinForms ones.
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    internal static class BorderStylesHelper
    {
        internal static BorderStyle ToWinForms(BorderStyles style)
        {
            switch (style)
            {
                case BorderStyles.NoBorder:
                    return BorderStyle.None;
                case BorderStyles.Default:
                    return BorderStyle.Fixed3D;
                default:
                    return BorderStyle.FixedSingle;
            }
        }
    }
}
