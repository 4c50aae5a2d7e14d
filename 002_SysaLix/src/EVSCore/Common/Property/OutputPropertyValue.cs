namespace SysaLix.EVSCore.Common.Property
{
    /// <summary>
    /// The current value of one output of a tool, with the output's definition and the judgement
    /// condition the user set for it. A tool keeps them in a dictionary keyed by the output's Code.
    /// </summary>
    public class OutputPropertyValue
    {
        public OutputPropertyValue()
        {
        }

        public OutputPropertyValue(OutputProperty property)
        {
            Property = property;
        }

        public OutputProperty Property { get; set; }

        /// <summary>The value of the last run.</summary>
        public object Value { get; set; }

        /// <summary>The reference value the limits are derived from in the editor.</summary>
        public object StandValue { get; set; }

        /// <summary>The highest value that is OK; null for none.</summary>
        public object HighLimit { get; set; }

        /// <summary>The lowest value that is OK; null for none.</summary>
        public object LowerLimit { get; set; }

        /// <summary>The offset the user set to be added to the measured value.</summary>
        public object CompensationValue { get; set; }

        /// <summary>
        /// NG when a limit is set and the value lies outside [LowerLimit, HighLimit]. A value that is
        /// no number (a tool that found nothing leaves it unwritten) is not judged; a failed run is NG
        /// through the tool's result. A limit that is not a number (an empty text) counts as not set.
        /// </summary>
        public bool IsNg()
        {
            bool hasHigh = SystemExtension.TryToDouble(HighLimit, out double high);
            bool hasLow = SystemExtension.TryToDouble(LowerLimit, out double low);
            if (!hasHigh && !hasLow)
            {
                return false;
            }
            if (!SystemExtension.TryToDouble(Value, out double value) || double.IsNaN(value))
            {
                return false;
            }
            return (hasHigh && value > high) || (hasLow && value < low);
        }
    }
}
