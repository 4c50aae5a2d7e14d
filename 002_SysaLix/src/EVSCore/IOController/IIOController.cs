namespace SysaLix.EVSCore.IOController
{
    /// <summary>
    /// An IO card. Ports are numbered from 0; a level is 0 or 1. The Write methods return 0 on
    /// success; the Ex forms address an extension card (1, 2...).
    /// </summary>
    public interface IIOController
    {
        bool Initialized { get; }

        bool Connected { get; }

        string LastError { get; }

        void Config(IOControlSetting setting);

        bool Connect();

        /// <summary>
        /// Sets an output channel on (true) or off.
        /// </summary>
        bool Signal(int channel, bool turnOn);

        int Write(ushort port, int level);

        int WriteEx(ushort port, int extendCardNo, int level);

        int ReadInput(ushort port);

        int ReadOutput(ushort port);

        int ReadInputEx(ushort port, int extendCardNo);

        int ReadOutputEx(ushort port, int extendCardNo);

        /// <summary>
        /// The levels of a group of 32 inputs, bit i for port group*32+i.
        /// </summary>
        uint ReadInputBatch(int groupNumber);

        uint ReadOutputBatch(int groupNumber);

        uint ReadInputBatchEx(int groupNumber, int extendCardNo);

        uint ReadOutputBatchEx(int groupNumber, int extendCardNo);
    }
}
