// Stands in for DevExpress.XtraEditors.TrackBarControl (DevExpress WinForms): a WinForms TrackBar
// whose position (an int) is the editor's value, with the labels of Properties.Labels below it.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TrackBarControl : BaseEdit
    {
        private readonly Panel _labels;
        private readonly System.Windows.Forms.ToolTip _valueTip = new System.Windows.Forms.ToolTip();

        public TrackBarControl()
        {
            var bar = (TrackBar)InnerControl;
            bar.ValueChanged += (s, e) =>
            {
                SetValueFromUser(bar.Value);
                if (Properties.ShowValueToolTip)
                {
                    // The value appears as the bar's hover tooltip, set again on each change,
                    // rather than as a tooltip that follows the thumb while dragging, as in
                    // DevExpress.
                    _valueTip.SetToolTip(bar, bar.Value.ToString());
                }
            };
            _labels = new Panel { Dock = DockStyle.Bottom, Height = 0 };
            _labels.Paint += OnPaintLabels;
            Controls.Add(_labels);
            InnerControl.BringToFront();
            ApplyProperties();
        }

        public new RepositoryItemTrackBar Properties => (RepositoryItemTrackBar)base.Properties;

        public int Value
        {
            get => EditValue == null || EditValue is DBNull ? 0 : Convert.ToInt32(EditValue);
            set => EditValue = value;
        }

        internal override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemTrackBar();
        }

        internal override Control CreateInnerControl()
        {
            return new TrackBar { AutoSize = false, TickStyle = TickStyle.BottomRight };
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            var bar = (TrackBar)InnerControl;
            RunPushing(() =>
            {
                bar.Maximum = Math.Max(bar.Minimum, Properties.Maximum);
                bar.LargeChange = Math.Max(1, Properties.LargeChange);
                bar.TickFrequency = Math.Max(1, Properties.Maximum / 10);
                // A read-only bar is disabled here, so it greys out, whereas a read-only
                // DevExpress editor keeps its normal look.
                bar.Enabled = !Properties.ReadOnly;
                UpdateInnerControl();
            });
            if (_labels != null)
            {
                _labels.Height = Properties.ShowLabels && Properties.Labels.Count > 0 ? Font.Height + 2 : 0;
                _labels.Invalidate();
            }
        }

        internal override void UpdateInnerControl()
        {
            var bar = (TrackBar)InnerControl;
            int value;
            try
            {
                value = Value;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                value = 0;
            }
            bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, value));
        }

        private void OnPaintLabels(object sender, PaintEventArgs e)
        {
            var bar = (TrackBar)InnerControl;
            var range = Math.Max(1, bar.Maximum - bar.Minimum);
            // The thumb travels inside the bar less about half a thumb at each end.
            const int inset = 13;
            var width = Math.Max(1, _labels.Width - 2 * inset);
            foreach (var label in Properties.Labels)
            {
                var x = inset + (label.Value - bar.Minimum) * width / range;
                var size = TextRenderer.MeasureText(label.Label, Font);
                TextRenderer.DrawText(e.Graphics, label.Label, Font, new Point(x - size.Width / 2, 0), ForeColor);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _valueTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
