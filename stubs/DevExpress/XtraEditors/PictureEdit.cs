// Stands in for DevExpress.XtraEditors.PictureEdit (DevExpress WinForms): a WinForms PictureBox whose
// image is the editor's value; Properties.NullText is drawn while there is no image.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class PictureEdit : BaseEdit
    {
        public PictureEdit()
        {
            InnerControl.Paint += (s, e) =>
            {
                if (((PictureBox)InnerControl).Image == null && Properties.NullText.Length > 0)
                {
                    TextRenderer.DrawText(e.Graphics, Properties.NullText, Font, InnerControl.ClientRectangle, SystemColors.GrayText,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                }
            };
        }

        public new RepositoryItemPictureEdit Properties => (RepositoryItemPictureEdit)base.Properties;

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemPictureEdit();
        }

        internal override Control CreateInnerControl()
        {
            return new PictureBox { BorderStyle = BorderStyle.FixedSingle };
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            var box = (PictureBox)InnerControl;
            // Every size mode other than Zoom shows the image unscaled here; DevExpress also
            // stretches or squeezes it for its other modes.
            box.SizeMode = Properties.SizeMode == PictureSizeMode.Zoom ? PictureBoxSizeMode.Zoom : PictureBoxSizeMode.Normal;
            box.BorderStyle = BorderStylesHelper.ToWinForms(Properties.BorderStyle) == BorderStyle.None ? BorderStyle.None : BorderStyle.FixedSingle;
            box.Invalidate();
        }

        internal override void UpdateInnerControl()
        {
            ((PictureBox)InnerControl).Image = EditValue as Image;
        }
    }
}
