using System;

namespace SysaLix.EVSCore.Common.Property
{
    /// <summary>
    /// The current value of one input of a tool or preprocessor, with the input's definition.
    /// A tool keeps them in a dictionary keyed by the input's Code.
    /// </summary>
    public class PropertyValue
    {
        private object _value;

        public PropertyValue()
        {
        }

        /// <summary>A value of the given input, starting at its default value.</summary>
        public PropertyValue(InputProperty property)
        {
            Property = property;
            _value = property?.DefaultValue;
        }

        public InputProperty Property { get; set; }

        /// <summary>
        /// The value, as set (int, float, bool, string...) or as read back from JSON (long, double...):
        /// read it with ParseInt, ParseFloat, ParseBool. A change raises ValueChanged.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set
            {
                if (Equals(_value, value)) return;
                _value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Lets the owner update the visibility of the inputs that depend on this one.</summary>
        public event EventHandler ValueChanged;
    }
}
