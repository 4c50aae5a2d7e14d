namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// A block of channels of the card that is read at once.
    /// </summary>
    public class IOCardGroup
    {
        /// <summary>
        /// 0 input, 1 output.
        /// </summary>
        public int Type { get; set; }

        public int ExtendCardNo { get; set; }

        public int GroupNumber { get; set; }

        /// <summary>
        /// Number of channels in the group (at most 32).
        /// </summary>
        public int Channels { get; set; } = 32;
    }
}
