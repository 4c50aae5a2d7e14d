namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// Motion parameters of one axis.
    /// </summary>
    public class IOAxisMoveSetting
    {
        public bool IsEnabled { get; set; }

        /// <summary>
        /// True for an axis of the sorter.
        /// </summary>
        public bool IsSorting { get; set; }

        public int AxisNo { get; set; }

        public int MoveDir { get; set; }

        public int MinSpeed { get; set; }

        public int MaxSpeed { get; set; }

        /// <summary>
        /// Acceleration time in s.
        /// </summary>
        public double Tacc { get; set; }

        /// <summary>
        /// Deceleration time in s.
        /// </summary>
        public double Tdec { get; set; }

        public int StopSpeed { get; set; }
    }
}
