// Stands in for DevExpress.XtraEditors.SimpleButton (DevExpress WinForms): a WinForms Button with a
// DevExpress appearance, button style and image options.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// This stub is a WinForms Button that copies its appearance and picks a FlatStyle, whereas
    /// DevExpress paints SimpleButton itself from skins.
    /// </summary>
    public class SimpleButton : Button
    {
        private BorderStyles _buttonStyle = BorderStyles.Default;

        public SimpleButton()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => ApplyAppearance();
            ImageOptions = new SimpleButtonImageOptions();
            ImageOptions.Changed += (s, e) => ApplyImageOptions();
        }

        public AppearanceObject Appearance { get; }

        public SimpleButtonImageOptions ImageOptions { get; }

        /// <summary>
        /// Only HotFlat and NoBorder change this stub's look, giving a flat button with a border of
        /// 1 or 0 pixels. Other styles stay Standard unless a back colour is used, while DevExpress
        /// draws each style itself.
        /// </summary>
        public BorderStyles ButtonStyle
        {
            get => _buttonStyle;
            set
            {
                _buttonStyle = value;
                ApplyAppearance();
            }
        }

        public ImageLocation ImageLocation
        {
            get => ImageOptions.Location;
            set => ImageOptions.Location = value;
        }

        /// <summary>
        /// This stub stores the controller but never reads it; in DevExpress the controller
        /// supplies the button's look.
        /// </summary>
        public IStyleController StyleController { get; set; }

        private void ApplyAppearance()
        {
            Appearance.ApplyTo(this);
            var flat = _buttonStyle == BorderStyles.HotFlat || _buttonStyle == BorderStyles.NoBorder
                       || (Appearance.Options.UseBackColor && !Appearance.BackColor.IsEmpty);
            FlatStyle = flat ? FlatStyle.Flat : FlatStyle.Standard;
            if (flat)
            {
                FlatAppearance.BorderSize = _buttonStyle == BorderStyles.NoBorder ? 0 : 1;
                if (Appearance.Options.UseBorderColor && !Appearance.BorderColor.IsEmpty)
                {
                    FlatAppearance.BorderColor = Appearance.BorderColor;
                }
            }
        }

        private void ApplyImageOptions()
        {
            var image = ImageCollection.GetImage(ImageOptions.ImageList, ImageOptions.ImageIndex);
            if (image != null)
            {
                Image = image;
            }
            switch (ImageOptions.Location)
            {
                case ImageLocation.TopLeft:
                    ImageAlign = ContentAlignment.TopLeft;
                    break;
                case ImageLocation.TopCenter:
                    ImageAlign = ContentAlignment.TopCenter;
                    TextImageRelation = TextImageRelation.ImageAboveText;
                    break;
                case ImageLocation.MiddleLeft:
                    ImageAlign = ContentAlignment.MiddleLeft;
                    TextImageRelation = TextImageRelation.ImageBeforeText;
                    break;
                case ImageLocation.MiddleCenter:
                    ImageAlign = ContentAlignment.MiddleCenter;
                    break;
                default:
                    if (!string.IsNullOrEmpty(Text))
                    {
                        TextImageRelation = TextImageRelation.ImageBeforeText;
                    }
                    break;
            }
        }
    }
}
