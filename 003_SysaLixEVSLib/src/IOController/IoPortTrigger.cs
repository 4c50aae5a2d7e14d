/*
 * Value type that holds one IO port's number, its signal level and whether it counts as triggered.
 */
namespace SysaLix.EVSLib.IOController
{
    /// <summary>
    /// IO口触发状态
    /// </summary>
    public struct IoPortTrigger
    {
        /// <summary>
        /// IO口
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 电平
        /// </summary>
        public int Level { get; set; }

        /// <summary>
        /// 是否触发
        /// </summary>
        public bool IsTrigger { get; set; }

        public IoPortTrigger(int port, int level, bool trigger)
        {
            Port = port;
            Level = level;
            IsTrigger = trigger;
        }

        public override string ToString()
        {
            // Example: port 3, level 1 and triggered give "IO:3,Level:1,Trigger:True".
            return $"IO:{Port},Level:{Level},Trigger:{IsTrigger}";
        }
    }
}
