// Stands in for DevExpress.XtraBars.LinksInfo (DevExpress WinForms): the links of a menu or sub-menu.
using System.Collections.ObjectModel;

namespace DevExpress.XtraBars
{
    public class LinksInfo : Collection<LinkPersistInfo>
    {
        public void AddRange(LinkPersistInfo[] links)
        {
            foreach (var link in links)
            {
                Add(link);
            }
        }
    }
}
