// Stands in for DevExpress.XtraEditors.BaseEdit (DevExpress WinForms): the base of the editors. Each
// editor hosts a WinForms control and keeps its value in EditValue; a change of EditValue, by code
// or by the user, raises EditValueChanged.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public abstract class BaseEdit : Control, ISupportInitialize
    {
        private readonly RepositoryItem _properties;
        private object _editValue;
        private string _toolTip;
        private System.Windows.Forms.ToolTip _toolTipComponent;

        internal BaseEdit()
        {
            _properties = CreateRepositoryItem();
            _properties.PropertiesChanged += (s, e) => ApplyProperties();
            InnerControl = CreateInnerControl();
            InnerControl.Dock = DockStyle.Fill;
            Controls.Add(InnerControl);
            Size = new Size(100, 22);
            ApplyProperties();
        }

        public event EventHandler EditValueChanged;

        public RepositoryItem Properties => _properties;

        /// <summary>The value the editor holds.</summary>
        public virtual object EditValue
        {
            get => _editValue;
            set
            {
                if (Equals(_editValue, value))
                {
                    return;
                }
                _editValue = value;
                PushValue();
                OnEditValueChanged();
            }
        }

        public IStyleController StyleController { get; set; }

        /// <summary>The bar manager that would give the editor its context menu; the text box's own menu is used.</summary>
        public DevExpress.XtraBars.BarManager MenuManager { get; set; }

        public string ToolTip
        {
            get => _toolTip;
            set
            {
                _toolTip = value;
                if (_toolTipComponent == null)
                {
                    _toolTipComponent = new System.Windows.Forms.ToolTip();
                }
                _toolTipComponent.SetToolTip(InnerControl, value ?? string.Empty);
            }
        }

        /// <summary>The WinForms control that shows and edits the value.</summary>
        internal Control InnerControl { get; }

        /// <summary>True while the value is being copied into the inner control.</summary>
        internal bool Pushing { get; private set; }

        internal abstract RepositoryItem CreateRepositoryItem();

        internal abstract Control CreateInnerControl();

        /// <summary>Shows EditValue in the inner control.</summary>
        internal abstract void UpdateInnerControl();

        /// <summary>Carries the Properties over to the inner control.</summary>
        internal virtual void ApplyProperties()
        {
            _properties.Appearance.ApplyTo(InnerControl);
            InnerControl.TabStop = _properties.AllowFocused;
        }

        /// <summary>Takes a value the user entered in the inner control.</summary>
        internal void SetValueFromUser(object value)
        {
            if (Pushing || Equals(_editValue, value))
            {
                return;
            }
            _editValue = value;
            OnEditValueChanged();
        }

        internal void PushValue()
        {
            RunPushing(UpdateInnerControl);
        }

        /// <summary>Runs a change of the inner control that must not be taken as user input.</summary>
        internal void RunPushing(Action action)
        {
            var wasPushing = Pushing;
            Pushing = true;
            try
            {
                action();
            }
            finally
            {
                Pushing = wasPushing;
            }
        }

        protected virtual void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            InnerControl.Focus();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTipComponent?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
