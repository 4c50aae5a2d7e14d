// Stands in for DevExpress.XtraTreeList.TreeListOptionsView (DevExpress WinForms).
using System;

namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsView
    {
        private DefaultNodeCheckBoxStyle _checkBoxStyle = DefaultNodeCheckBoxStyle.Default;

        internal event EventHandler Changed;

        /// <summary>Check shows a check box before each node.</summary>
        public DefaultNodeCheckBoxStyle CheckBoxStyle
        {
            get => _checkBoxStyle;
            set { _checkBoxStyle = value; Changed?.Invoke(this, EventArgs.Empty); }
        }
    }
}
