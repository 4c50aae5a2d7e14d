/*
 * Describes a registered preprocessor step, built from plain text fields, copied from another
 * description, or read from a class's [Preprocessor] attribute together with that class.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;
using SysaLix.PluginCore.Plugin;

namespace SysaLix.EVSCore.Preprocessor
{
    /// <summary>A registered preprocessor: what its attribute says, and the class that makes it.</summary>
    public class PreprocessorInfo : PluginInfo
    {
        public PreprocessorInfo(string code, string name, string description)
        {
            Code = code;
            Name = name;
            Description = description;
        }

        /// <summary>
        /// Copies the other info's fields, including its Icon and PreprocessorType.
        /// </summary>
        public PreprocessorInfo(PreprocessorInfo info)
            : this(info.Code, info.Name, info.Description)
        {
            CategoryCode = info.CategoryCode;
            Visible = info.Visible;
            Sequence = info.Sequence;
            Icon = info.Icon;
            PreprocessorType = info.PreprocessorType;
        }

        /// <summary>
        /// When the attribute gives no Code, the class name is used. Icon is left unset here.
        /// </summary>
        public PreprocessorInfo(PreprocessorAttribute attribute, Type preprocessorType)
            : this(attribute.Code ?? preprocessorType.Name, attribute.Name, attribute.Description)
        {
            CategoryCode = attribute.CategoryCode;
            Visible = attribute.Visible;
            Sequence = attribute.Sequence;
            PreprocessorType = preprocessorType;
        }

        /// <summary>
        /// PreprocessorType is read-only, so only these constructors set it. Neither it nor Icon is
        /// written to JSON.
        /// </summary>
        [JsonIgnore]
        public Type PreprocessorType { get; }

        [JsonIgnore]
        public Image Icon { get; set; }
    }
}
