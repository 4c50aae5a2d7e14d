/*
 * Wraps a System.IO.Ports.SerialPort for sending and receiving frames, with static helpers that
 * append or verify check bytes. OpenComPort must succeed before SendData, ComDataReceived or
 * CloseComPort are used, because each of them works on the SerialPort that OpenComPort creates.
 * Incoming bytes are read on the serial event thread. They go first to ReceivedByteMethod as raw
 * bytes, then to ReceivedMethod as GB2312 text. XORString and CRCString build outgoing frames, and
 * CRCOK checks a received frame laid out the way CRCString builds it.
 */
using System;
using System.IO.Ports;
using System.Text;

namespace SysaLix.EVSLib.Common
{
    public class COMCommication
    {

        private SerialPort ComPort;
        string GetString;
        /// <summary>
        /// Holds the message of the last exception raised while opening; a later successful open
        /// does not clear it.
        /// </summary>
        public string LastError { get; private set; }

        public ReceivedDataCallBack ReceivedMethod;
        public ReceivedDataByteCallBack ReceivedByteMethod;

        /// <summary>
        /// Set by OpenComPort and CloseComPort; isOpen also asks the SerialPort itself, so a port
        /// closed by other means reads as closed.
        /// </summary>
        private bool IsOpen = false;

        public bool OpenComPort(string comStr, int baudRate, Parity pType, int dataBit, StopBits sb)
        {

            ComPort = new SerialPort(comStr, baudRate, pType, dataBit, sb);

            try
            {
                ComPort.Open();
                // The handler is attached only after Open succeeds, so a failed open leaves no
                // subscription behind.
                ComPort.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(ComDataReceived);
                IsOpen = true;
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                IsOpen = false;
                return false;

            }
        }

        public bool isOpen()
        {

            if (IsOpen && ComPort.IsOpen)
            {
                return true;
            }

            return false;
        }

        public void ComDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Bytes that arrive during this 50 ms pause are counted in BytesToRead and are
            // included in this read.
            System.Threading.Thread.Sleep(50);
            byte[] byts = new byte[ComPort.BytesToRead];
            for (int i = 0; i < byts.Length; i++)
            {
                byts[i] = Convert.ToByte(ComPort.ReadByte());           
            }
            if (ReceivedByteMethod != null)
            {
                ReceivedByteMethod(byts);
            }
            if (ReceivedMethod != null)
            {
                // GetString is overwritten on each event and keeps only the most recently decoded
                // text.
                GetString = Encoding.GetEncoding("GB2312").GetString(byts);
                ReceivedMethod(GetString);
            }


            // Drops any bytes that arrived after BytesToRead was sampled, so the next event starts
            // from an empty input buffer.
            ComPort.DiscardInBuffer();
        }

        public void CloseComPort()
        {
            if (ComPort.IsOpen)
            {
                ComPort.Close();
                IsOpen = false;
            }
            else
            {
                return;
            }
        }

        public void SendData(byte[] byts)
        {

            ComPort.Write(byts, 0, byts.Length);
        }
        public void SendData(string str)
        {
            // The string is encoded with the port's Encoding property, which is ASCII by default,
            // not with the GB2312 used on receive.
            ComPort.Write(str);
        }


        /// <summary>
        /// Appends the XOR of all bytes as two uppercase hex characters. Example: {0x01, 0x02}
        /// gives checksum 0x03 and text "03", so 0x30 and 0x33 are appended. An empty message gets
        /// "00".
        /// </summary>
        public static byte[] XORString(byte[] msg)
        {
            byte checksum = 0;
            for (int i = 0; i < msg.Length; i++)
            {
                checksum ^= msg[i];
            }

            // PadLeft keeps two characters for checksums below 0x10, for example 0x0A becomes
            // "0A", so bytCS always has two entries.
            string cs = Convert.ToString(checksum, 16).ToUpper().PadLeft(2, '0');          

            byte[] newBytes = new byte[msg.Length + 2];
            Array.Copy(msg, newBytes, msg.Length);
            byte[] bytCS = Encoding.GetEncoding("GB2312").GetBytes(cs);
            newBytes[newBytes.Length - 2] = bytCS[0];
            newBytes[newBytes.Length - 1] = bytCS[1];
         
            return newBytes;
        }

        /// <summary>
        /// Computes a reflected CRC-16 over every byte, starting from 0xFFFF with polynomial 40961
        /// (0xA001). The result is appended high byte first, then low byte.
        /// </summary>
        public static byte[] CRCString(byte[] msg)
        {
          
            const int POLY = 40961;
            uint wCRCWord = 0xFFFF;
            int nLen = msg.Length;
            int nIndex = 0;
            while (nLen-- > 0)
            {
                // Replaces the low byte with low byte XOR data byte and keeps the high byte, which
                // is the same as XOR-ing the byte into the word; for example 0xFFFF with 0x01
                // gives 0xFFFE.
                wCRCWord = (uint)((wCRCWord / 256) * 256 + ((wCRCWord % 256) ^ msg[nIndex]));
                nIndex++;
                for (int nShift = 0; nShift < 8; nShift++)
                {
                    // Each of the eight steps shifts right and XORs the polynomial in when the bit
                    // shifted out was 1.
                    if ((wCRCWord & 0x0001) > 0)
                    {
                        wCRCWord = wCRCWord >> 1;
                        wCRCWord ^= POLY;
                    }
                    else
                    {
                        wCRCWord >>= 1;
                    }
                }
            }

           

            byte[] newBytes = new byte[msg.Length + 2];
            Array.Copy(msg, newBytes, msg.Length);
            newBytes[newBytes.Length - 2] = (byte)(wCRCWord / 256);//#HighCRC
            newBytes[newBytes.Length - 1] = (byte)(wCRCWord % 256);//#LowCRC

            return newBytes;
        }

        /// <summary>
        /// Recomputes the CRC over all bytes except the last two and compares the result with those
        /// two bytes. Frames of two bytes or fewer return false. Example: a 5-byte frame checks
        /// bytes 0 to 2 against bytes 3 and 4.
        /// </summary>
        public static bool CRCOK(byte[] receivedByte)
        {
            if (receivedByte.Length > 2)
            {
                byte[] no_byte = new byte[2] { receivedByte[receivedByte.Length - 2], receivedByte[receivedByte.Length - 1] };
                byte[] new_byte = new byte[receivedByte.Length - 2];
                Array.Copy(receivedByte, new_byte, receivedByte.Length - 2);
                byte[] cs_byte = CRCString(new_byte);

                if (cs_byte[cs_byte.Length - 2] == no_byte[0] && cs_byte[cs_byte.Length - 1] == no_byte[1])
                {
                    return true;
                }
            }
            return false;
        }


        public delegate void ReceivedDataCallBack(string str);
        public delegate void ReceivedDataByteCallBack(byte[] byts);
    }


}
