using System.Collections.Generic;
using SysaLix.EVSCore.IOController;

namespace SysaLix.EVSLib.PlugIn
{
    /// <summary>
    /// The virtual IO card: the levels of its input and output ports, on the main card (0) and on
    /// extension cards (1, 2...), are kept in memory. Writing an input simulates a signal, which
    /// the IO monitor then reads like one from a real card.
    /// </summary>
    public class LocalVisualIOController : IIOController
    {
        private const int PortsPerGroup = 32;

        private readonly object _lock = new object();

        /// <summary>
        /// The ports at level 1, by (output, card, port); the other ports are at 0.
        /// </summary>
        private readonly HashSet<(bool Output, int Card, int Port)> _highPorts = new HashSet<(bool Output, int Card, int Port)>();

        public bool Initialized { get; private set; }

        public bool Connected { get; private set; }

        public string LastError { get; private set; } = string.Empty;

        /// <summary>
        /// Nothing to configure: every port of every card exists in memory.
        /// </summary>
        public void Config(IOControlSetting setting)
        {
        }

        public bool Connect()
        {
            Connected = true;
            Initialized = true;
            return true;
        }

        public bool Signal(int channel, bool turnOn)
        {
            if (channel < 0 || channel > ushort.MaxValue)
            {
                LastError = $"IO口号{channel}无效";
                return false;
            }
            SetLevel(true, 0, channel, turnOn ? 1 : 0);
            return true;
        }

        public int Write(ushort port, int level)
        {
            return SetLevel(true, 0, port, level);
        }

        public int WriteEx(ushort port, int extendCardNo, int level)
        {
            return SetLevel(true, extendCardNo, port, level);
        }

        /// <summary>
        /// Sets an input port, as a signal from outside would; 0 on success.
        /// </summary>
        public int WriteInput(ushort port, int level)
        {
            return SetLevel(false, 0, port, level);
        }

        public int ReadInput(ushort port)
        {
            return GetLevel(false, 0, port);
        }

        public int ReadOutput(ushort port)
        {
            return GetLevel(true, 0, port);
        }

        public int ReadInputEx(ushort port, int extendCardNo)
        {
            return GetLevel(false, extendCardNo, port);
        }

        public int ReadOutputEx(ushort port, int extendCardNo)
        {
            return GetLevel(true, extendCardNo, port);
        }

        public uint ReadInputBatch(int groupNumber)
        {
            return GetGroup(false, 0, groupNumber);
        }

        public uint ReadOutputBatch(int groupNumber)
        {
            return GetGroup(true, 0, groupNumber);
        }

        public uint ReadInputBatchEx(int groupNumber, int extendCardNo)
        {
            return GetGroup(false, extendCardNo, groupNumber);
        }

        public uint ReadOutputBatchEx(int groupNumber, int extendCardNo)
        {
            return GetGroup(true, extendCardNo, groupNumber);
        }

        private int SetLevel(bool output, int card, int port, int level)
        {
            lock (_lock)
            {
                if (level != 0)
                {
                    _highPorts.Add((output, card, port));
                }
                else
                {
                    _highPorts.Remove((output, card, port));
                }
            }
            return 0;
        }

        private int GetLevel(bool output, int card, int port)
        {
            lock (_lock)
            {
                return _highPorts.Contains((output, card, port)) ? 1 : 0;
            }
        }

        private uint GetGroup(bool output, int card, int groupNumber)
        {
            uint value = 0;
            lock (_lock)
            {
                for (int i = 0; i < PortsPerGroup; i++)
                {
                    if (_highPorts.Contains((output, card, groupNumber * PortsPerGroup + i)))
                    {
                        value |= 1u << i;
                    }
                }
            }
            return value;
        }
    }
}
