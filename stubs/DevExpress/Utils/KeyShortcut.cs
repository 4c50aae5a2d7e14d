// Stands in for DevExpress.Utils.KeyShortcut (DevExpress WinForms): a key combination bound to an
// editor button.
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public class KeyShortcut
    {
        public static readonly KeyShortcut Empty = new KeyShortcut(Keys.None);

        public KeyShortcut(Keys key)
        {
            Key = key;
        }

        public Keys Key { get; }
    }
}
