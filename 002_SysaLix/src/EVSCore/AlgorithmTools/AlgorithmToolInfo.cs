/*
 * Turns a tool class and its attribute into the entry the factory stores under Code and later uses
 * to create the tool through ToolType.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;
using SysaLix.PluginCore.Plugin;

namespace SysaLix.EVSCore.AlgorithmTools
{
    /// <summary>A registered algorithm tool: what its attribute says, and the class that makes it.</summary>
    public class AlgorithmToolInfo : PluginInfo
    {
        public AlgorithmToolInfo(AlgorithmToolAttribute attribute, Type toolType)
        {
            Code = attribute.Code ?? toolType.Name;
            Name = attribute.Name;
            Description = attribute.Description;
            CategoryCode = attribute.CategoryCode;
            Sequence = attribute.Sequence;
            // A tool that is hidden, not addable or obsolete is marked invisible, but it stays
            // registered, so GetAlgorithm can still create it by code.
            Visible = attribute.Visible && attribute.IsAdd && !attribute.IsObsolete;
            ToolType = toolType;
        }

        [JsonIgnore]
        public Type ToolType { get; }

        [JsonIgnore]
        public Image Icon { get; set; }
    }
}
