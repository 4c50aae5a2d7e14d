/*
 * Extension method that removes an item from a DevExpress LayoutControl and then disposes the
 * controls it hosts. RemoveLayoutItem first detaches the item, then DisposeControls walks it
 * recursively.
 */
using DevExpress.XtraLayout.Utils;

namespace SysaLix.EasyVisionSystem.AppCode
{
    public static class DevLayoutControlRemoveItem
    {
        /// <summary>
        /// 移除不需要显示的item，被移除的item也从系统中进行销毁
        /// </summary>
        /// <param name="lc"></param>
        /// <param name="item"></param>
        public static void RemoveLayoutItem(this DevExpress.XtraLayout.LayoutControl lc,
            DevExpress.XtraLayout.BaseLayoutItem item)
        {
            // Hidden items are taken out of the HiddenItems list by their index; visible ones are
            // removed from their parent group.
            if (item.IsHidden)
            {
                lc.HiddenItems.RemoveAt(lc.HiddenItems.IndexOf(item));
            }
            else
            {
                item.Parent.Remove(item);
            }
            DisposeControls(item);
        }

        /// <summary>
        /// 通过递归的方式销毁文档中所有的子控件实例
        /// </summary>
        /// <param name="item"></param>
        private static void DisposeControls(DevExpress.XtraLayout.BaseLayoutItem item)
        {
            if (item is DevExpress.XtraLayout.LayoutControlItem c)
            {
                c.Control?.Dispose();
            }
            else if (item is DevExpress.XtraLayout.LayoutControlGroup g)
            {
                //由下向上的遍历，其中foreach与for遍历会报语法错误
                for (var i = g.Items.Count - 1; i >= 0; i--)
                {
                    // Recursion reaches groups nested at any depth; only LayoutControlItem leaves
                    // have a Control to dispose, and a null Control is skipped.
                    DisposeControls(g.Items[i]);
                }
            }
        }
    }
}
