using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.Common.Property
{
    /// <summary>
    /// An output that is an area, shown in physical units when the project asks for it. It derives
    /// from the length kind so that the tools can list both in one array.
    /// </summary>
    [JsonSerializeFlag("b83d5e17-0a9c-4c62-8f41-2e7a96d0c35b")]
    public class PhysicalAreaUnitOutputProperty : PhysicalLengthUnitOutputProperty
    {
    }
}
