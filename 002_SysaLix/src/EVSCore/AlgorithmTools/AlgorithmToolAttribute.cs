using System;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>
    /// Marks an algorithm-tool class and gives its category, code, name, description and place in
    /// the lists. The tools write it in several forms; each form has its constructor. The same
    /// fields are read back from AlgorithmTool.json to override the registered values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class AlgorithmToolAttribute : Attribute
    {
        public AlgorithmToolAttribute()
        {
        }

        public AlgorithmToolAttribute(string categoryCode, string code, string name, string description = null,
            int sequence = 999, bool is_add = true)
        {
            CategoryCode = categoryCode;
            Code = code;
            Name = name;
            Description = description;
            Sequence = sequence;
            IsAdd = is_add;
        }

        public AlgorithmToolAttribute(string categoryCode, string code, string displayName, string description,
            long sequence, bool canAddOutput = false, bool isObsolete = false)
            : this(categoryCode, code, displayName, description, (int)sequence)
        {
            CanAddOutput = canAddOutput;
            IsObsolete = isObsolete;
        }

        public AlgorithmToolAttribute(string category, string code, string name, string description, long sortOrder,
            bool defaultSaveImage)
            : this(category, code, name, description, (int)sortOrder)
        {
            DefaultSaveImage = defaultSaveImage;
        }

        public string CategoryCode { get; set; }

        /// <summary>Another name of CategoryCode, used by the property form of the attribute.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Category
        {
            get => CategoryCode;
            set => CategoryCode = value;
        }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int Sequence { get; set; } = 999;

        public bool Visible { get; set; } = true;

        /// <summary>Whether the tool may be added to a flow.</summary>
        public bool IsAdd { get; set; } = true;

        public bool IsObsolete { get; set; }

        public bool CanAddOutput { get; set; }

        public bool DefaultSaveImage { get; set; }

        public int Version { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public override object TypeId => base.TypeId;
    }
}
