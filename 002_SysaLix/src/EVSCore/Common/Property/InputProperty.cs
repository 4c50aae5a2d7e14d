using System;
using System.Collections.Generic;
using System.Linq;

namespace SysaLix.EVSCore.Common.Property
{
    /// <summary>
    /// The definition of one input (parameter) of an algorithm tool or a preprocessor: its code,
    /// its text, its type, its default value and range, and how the editor shows it.
    /// </summary>
    public class InputProperty
    {
        private bool _visible = true;

        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>The editor groups inputs by this text; empty means the top-level group.</summary>
        public string Group { get; set; }

        public PropertyValueType ValueType { get; set; }

        public object DefaultValue { get; set; }

        public object MinValue { get; set; }

        public object MaxValue { get; set; }

        /// <summary>The choices of an Enum property.</summary>
        public EnumItem[] EnumItems { get; set; }

        /// <summary>The conditions, all of which must be met, under which the input is shown.</summary>
        public VisibilityDependency[] VisibilityDependencies { get; set; }

        /// <summary>Shown among the advanced inputs.</summary>
        public bool IsAdvanced { get; set; }

        /// <summary>The index of the tool's ROI the input belongs to.</summary>
        public uint RoiToolIndex { get; set; }

        /// <summary>The input shows a member of a ROI, named by RoiPropertyName.</summary>
        public bool IsRoiProperty { get; set; }

        public string RoiPropertyName { get; set; }

        /// <summary>Whether the editor shows the input; a change raises VisibilityChanged.</summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                VisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler VisibilityChanged;

        /// <summary>
        /// Sets Visible from the VisibilityDependencies and the current input values (keyed by Code).
        /// A dependency on a code that is not among the values is not met.
        /// </summary>
        public void UpdateVisible(IDictionary<string, PropertyValue> values)
        {
            if (VisibilityDependencies == null || VisibilityDependencies.Length == 0)
            {
                Visible = true;
                return;
            }
            Visible = VisibilityDependencies.All(x => values.TryGetValue(x.Code, out PropertyValue value) && x.IsMetBy(value?.Value));
        }
    }
}
