namespace SysaLix.PluginCore.Plugin
{
    /// <summary>
    /// What a plug-in offers under one code: its display name, description, category and place in
    /// the lists.
    /// </summary>
    public class PluginInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string CategoryCode { get; set; }

        public bool Visible { get; set; } = true;

        public int Sequence { get; set; } = 999;
    }
}
