namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// A port and its level (a changed port, or a member of a port group).
    /// </summary>
    public class IoPortItem
    {
        public ushort Port { get; set; }

        /// <summary>
        /// 0 input, 1 output.
        /// </summary>
        public int Mode { get; set; }

        public int ExtendCardNo { get; set; }

        public int Level { get; set; }

        public override string ToString()
        {
            return $"{(Mode == 0 ? "In" : "Out")}{(ExtendCardNo > 0 ? "_ex" + ExtendCardNo : "")}:{Port}={Level}";
        }
    }
}
