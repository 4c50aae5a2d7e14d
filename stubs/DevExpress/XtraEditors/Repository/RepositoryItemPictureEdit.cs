// Stands in for DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit (DevExpress WinForms): how
// a picture editor shows its image.
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemPictureEdit : RepositoryItem
    {
        private bool _showMenu = true;
        private PictureSizeMode _sizeMode = PictureSizeMode.Clip;
        private DefaultBoolean _showZoomSubMenu = DefaultBoolean.Default;

        /// <summary>
        /// Only stored; DevExpress shows a right-click image menu.
        /// </summary>
        public bool ShowMenu
        {
            get => _showMenu;
            set { _showMenu = value; OnPropertiesChanged(); }
        }

        public PictureSizeMode SizeMode
        {
            get => _sizeMode;
            set { _sizeMode = value; OnPropertiesChanged(); }
        }

        public DefaultBoolean ShowZoomSubMenu
        {
            get => _showZoomSubMenu;
            set { _showZoomSubMenu = value; OnPropertiesChanged(); }
        }
    }
}
