namespace SysaLix.PluginCore.Plugin
{
    /// <summary>
    /// The entry class of a plug-in. PluginManager creates every non-abstract subclass found in a
    /// plug-in assembly and calls Init once.
    /// </summary>
    public abstract class PluginController
    {
        /// <summary>Sets the plug-in up (registers what it offers); false when that failed.</summary>
        public virtual bool Init()
        {
            return true;
        }
    }
}
