/*
 * Binds a numeric Key to an Action on a Target. Code joins Action and Target with a hyphen and is
 * not serialized.
 */
using Newtonsoft.Json;

namespace SysaLix.EVSLib.Settings
{
    public class ShortCut
    {
        [JsonIgnore]
        public string Code => Action + "-" + Target;

        public string Action { get; set; }
        public string Target { get; set; }
        public int Key { get; set; }
    }
}
