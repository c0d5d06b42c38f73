using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace FlasherBL.Reader
{
    /// <summary>
    /// A reader link: a COM port, a WinUSB device or an FTDI device. The derived classes move raw
    /// bytes; reading with a timeout and logging of raw data are done here.
    /// </summary>
    public abstract class CReaderBase
    {
        #region Members
        /// <summary>
        /// Port kind as stored in the settings: 0 = COM, 1 = WinUSB, 2 = FTDI.
        /// </summary>
        public abstract int Port { get; }

        /// <summary>
        /// COM port name, or the USB/FTDI entry shown in the port list.
        /// </summary>
        public string Name { get; set; } = string.Empty;

        public string Baudrate { get; set; } = string.Empty;

        /// <summary>
        /// Milliseconds a Read waits for all requested bytes before a TimeoutException; each
        /// Connect starts from DefaultReadTimeout.
        /// </summary>
        public int ReadTimeout { get; set; } = DefaultReadTimeout;

        public const int DefaultReadTimeout = 2000;

        public abstract int BytesToRead { get; }
        #endregion

        #region Construction
        public static CReaderBase CreateReader(int port)
        {
            switch (port)
            {
                case 1:
                    return new CUsbReader();
                case 2:
                    return new CFtdiReader();
                default:
                    return new CSerialReader();
            }
        }
        #endregion

        #region Methods
        public abstract void Connect();

        public abstract void Disconnect();

        public abstract void DiscardInBuffer();

        public abstract void DiscardOutBuffer();

        /// <summary>
        /// Writes count bytes from offset on without waiting for an answer.
        /// </summary>
        protected abstract void WriteBytes(byte[] buffer, int offset, int count);

        /// <summary>
        /// Reads at most count of the bytes already received; returns how many were read.
        /// </summary>
        protected abstract int ReadBytes(byte[] buffer, int offset, int count);

        public void Write(char[] buffer, int offset, int count)
        {
            Write(buffer.Select(c => (byte)c).ToArray(), offset, count);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            CLogger.Instance.Add(new CLogObject(CLogObject.EType.TX_DATA, new CByteArray(buffer, offset, count).ToString(" ")));
            WriteBytes(buffer, offset, count);
        }

        /// <summary>
        /// Waits up to ReadTimeout for count bytes; a zero timeout takes only what is there. The
        /// bytes are logged as raw data when log is set.
        /// </summary>
        public void Read(byte[] buffer, int offset, int count, bool log)
        {
            Stopwatch sw = Stopwatch.StartNew();
            int received = 0;
            while (received < count)
            {
                int available = Math.Min(BytesToRead, count - received);
                if (available > 0)
                {
                    received += ReadBytes(buffer, offset + received, available);
                }
                else if (sw.ElapsedMilliseconds >= ReadTimeout)
                {
                    throw new TimeoutException(string.Format("No reader response within {0} ms", ReadTimeout));
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
            if (log)
            {
                CLogger.Instance.Add(new CLogObject(CLogObject.EType.RX_DATA, new CByteArray(buffer, offset, count).ToString(" ")));
            }
        }

        /// <summary>
        /// Writes a command frame; CCmdBase logs it as a frame, not as raw data.
        /// </summary>
        internal void WriteFrame(byte[] frame)
        {
            WriteBytes(frame, 0, frame.Length);
        }
        #endregion
    }
}
