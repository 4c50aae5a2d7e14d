// Stands in for DevExpress.XtraEditors.PanelControl (DevExpress WinForms): a WinForms Panel with a
// DevExpress appearance and border style.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _borderStyle = BorderStyles.Default;

        public PanelControl()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
            base.BorderStyle = BorderStylesHelper.ToWinForms(_borderStyle);
        }

        public AppearanceObject Appearance { get; }

        public new BorderStyles BorderStyle
        {
            get => _borderStyle;
            set
            {
                _borderStyle = value;
                base.BorderStyle = BorderStylesHelper.ToWinForms(value);
            }
        }

        /// <summary>
        /// Empty here, so settings apply at once rather than being held until EndInit as in
        /// DevExpress.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
