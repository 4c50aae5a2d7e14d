using System;

namespace SysaLix.EVSCore.Preprocessor
{
    /// <summary>
    /// Marks a preprocessor class and gives its code, name, description and place in the list.
    /// The same fields are read back from Preprocessor.json to override the registered values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PreprocessorAttribute : Attribute
    {
        public PreprocessorAttribute(string code, string name, string description, int sequence = 999, bool visible = true)
        {
            Code = code;
            Name = name;
            Description = description;
            Sequence = sequence;
            Visible = visible;
        }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string CategoryCode { get; set; }

        public bool Visible { get; set; }

        public int Sequence { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public override object TypeId => base.TypeId;
    }
}
