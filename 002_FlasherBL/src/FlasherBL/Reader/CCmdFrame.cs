using System;

namespace FlasherBL.Reader
{
    /// <summary>
    /// One command or response frame of the reader protocol.
    ///
    /// Command (host to reader):  LEN(2) CMD(1) DATA(n) FCS(2), LEN = 1 + n
    /// Response (reader to host): LEN(2) CMD(1) STATUS(1) DATA(n) FCS(2), LEN = 2 + n
    ///
    /// LEN and FCS are big-endian. FCS is CUtils.CalculateCrc16 with start value 0xFFFF over LEN,
    /// CMD, STATUS and DATA. The response repeats the command byte; status 0x00 is success. A
    /// wrong FCS, a LEN outside 2..MAX_LEN or a status the command does not accept throws a
    /// CFrameException (WRONG_FCS, INVALID_LEN, STATUS_ERR).
    /// </summary>
    public class CCmdFrame
    {
        public const int MAX_LEN = 0x1000;
        public const ushort FCS_INIT = 0xFFFF;

        public byte Cmd { get; private set; }

        public byte[] Data { get; private set; }

        public CCmdFrame(byte cmd) : this(cmd, new byte[0])
        {
        }

        public CCmdFrame(byte cmd, byte data) : this(cmd, new byte[] { data })
        {
        }

        public CCmdFrame(byte cmd, byte[] data)
        {
            Cmd = cmd;
            Data = data;
        }

        /// <summary>
        /// Builds the command frame as it goes over the line.
        /// </summary>
        public byte[] ToArray()
        {
            CByteArray frame = new CByteArray();
            frame.Add((UInt16)(1 + Data.Length), true);
            frame.Add(Cmd);
            frame.AddRange(Data);
            frame.Add(CUtils.CalculateCrc16(frame.ToArray(), FCS_INIT), true);
            return frame.ToArray();
        }
    }
}
