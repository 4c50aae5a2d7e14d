// Stands in for DevExpress.XtraBars.BarEditItem (DevExpress WinForms): an editor (given by its
// repository item) in a bar or menu; in a menu it shows as its caption.
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public class BarEditItem : BarItem
    {
        public RepositoryItem Edit { get; set; }

        public BarItemLinkAlignment Alignment { get; set; } = BarItemLinkAlignment.Default;

        public DefaultBoolean AllowGlyphSkinning { get; set; } = DefaultBoolean.Default;

        public bool AutoFillWidth { get; set; }

        public int Width { get; set; }
    }
}
