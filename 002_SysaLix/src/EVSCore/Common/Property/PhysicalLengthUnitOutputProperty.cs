using SysaLix.PluginCore.Json;

namespace SysaLix.EVSCore.Common.Property
{
    /// <summary>
    /// An output that is a length, shown in physical units when the project asks for it.
    /// </summary>
    [JsonSerializeFlag("6c0f2a4e-3d1b-4f57-9a8e-5b2d71c4e910")]
    public class PhysicalLengthUnitOutputProperty : OutputProperty
    {
    }
}
