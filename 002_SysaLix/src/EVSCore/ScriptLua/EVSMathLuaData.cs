namespace SysaLix.EVSCore.ScriptLua
{
    /// <summary>
    /// A node of the Lua data tree: a tool ("T101"), one of its values ("T101.Len", "T101.NG"),
    /// or a project variable. Scripts address a node by its Id.
    /// </summary>
    public class EVSMathLuaData
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Id of the parent node; null for a top node.
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        /// Position of the node in the tree.
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// True for a value of a tool (an output property or its NG), false for a tool or group node.
        /// </summary>
        public bool IsOutputProperty { get; set; }

        public object Value { get; set; }

        public EVSMathLuaData Clone()
        {
            return (EVSMathLuaData)MemberwiseClone();
        }

        public override string ToString()
        {
            return $"{Id}={Value}";
        }
    }
}
