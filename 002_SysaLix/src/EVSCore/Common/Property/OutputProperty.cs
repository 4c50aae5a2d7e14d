namespace SysaLix.EVSCore.Common.Property
{
    /// <summary>
    /// The definition of one output (result) of an algorithm tool.
    /// </summary>
    public class OutputProperty
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public PropertyValueType ValueType { get; set; }

        /// <summary>The output is judged against limits set by the user (see OutputPropertyValue.IsNg).</summary>
        public bool IsJudgeCondition { get; set; }
    }
}
