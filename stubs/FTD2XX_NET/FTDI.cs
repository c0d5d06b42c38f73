// STAND-IN for the FTDI D2XX .NET wrapper (FTD2XX_NET), which no package registry serves. It
// replaces the real library only on these Linux/Mono machines and has only the members that
// FlasherBL calls. Point it at the reader stand-in with FTDI_STANDIN_PTY=<tty path> (a pty such
// as a socat end): then it lists one device, "Reader stand-in" with serial SI000001, and moves
// the reader's bytes through that tty. Unset, it answers like a machine without the D2XX driver
// (GetNumberOfDevices returns FT_OTHER_ERROR). The baud rate and the 8N1 setting are accepted
// and ignored: a pty has no line speed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_DEVICE_NOT_FOUND,
            FT_OTHER_ERROR
        }

        public class FT_DEVICE_INFO_NODE
        {
            public string Description;
            public string SerialNumber;
        }

        public class FT_DATA_BITS
        {
            public const byte FT_BITS_8 = 8;
        }

        public class FT_STOP_BITS
        {
            public const byte FT_STOP_BITS_1 = 0;
        }

        public class FT_PARITY
        {
            public const byte FT_PARITY_NONE = 0;
        }

        public class FT_PURGE
        {
            public const byte FT_PURGE_RX = 1;
            public const byte FT_PURGE_TX = 2;
        }

        private const string StandInDescription = "Reader stand-in";
        private const string StandInSerial = "SI000001";

        private static string PtyPath
        {
            get { return Environment.GetEnvironmentVariable("FTDI_STANDIN_PTY"); }
        }

        private FileStream _in;
        private FileStream _out;
        // Bytes already taken from the tty but not yet handed to Read.
        private readonly List<byte> _rx = new List<byte>();

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = 0;
            if (string.IsNullOrEmpty(PtyPath))
            {
                // What the wrapper answers when the D2XX driver is not installed.
                return FT_STATUS.FT_OTHER_ERROR;
            }
            devcount = 1;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            if (string.IsNullOrEmpty(PtyPath))
            {
                return FT_STATUS.FT_OTHER_ERROR;
            }
            devicelist[0] = new FT_DEVICE_INFO_NODE { Description = StandInDescription, SerialNumber = StandInSerial };
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            if (string.IsNullOrEmpty(PtyPath) || serialnumber != StandInSerial)
            {
                return FT_STATUS.FT_DEVICE_NOT_FOUND;
            }
            // Raw, no echo, and reads that return at once with whatever is there (min 0 time 0),
            // so GetRxBytesAvailable never blocks.
            Process stty = Process.Start(new ProcessStartInfo("stty", "-F " + PtyPath + " raw -echo min 0 time 0") { UseShellExecute = false });
            stty.WaitForExit();
            _in = new FileStream(PtyPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            _out = new FileStream(PtyPath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            _rx.Clear();
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetBaudRate(uint BaudRate)
        {
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity)
        {
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            _out.Write(dataBuffer, 0, numBytesToWrite);
            _out.Flush();
            numBytesWritten = (uint)numBytesToWrite;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetRxBytesAvailable(ref uint RxQueue)
        {
            byte[] buffer = new byte[4096];
            int n;
            while ((n = _in.Read(buffer, 0, buffer.Length)) > 0)
            {
                _rx.AddRange(new ArraySegment<byte>(buffer, 0, n));
            }
            RxQueue = (uint)_rx.Count;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            int n = Math.Min((int)numBytesToRead, _rx.Count);
            _rx.CopyTo(0, dataBuffer, 0, n);
            _rx.RemoveRange(0, n);
            numBytesRead = (uint)n;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Purge(uint purgemask)
        {
            // Writes go out at once, so only received bytes can be purged.
            if ((purgemask & FT_PURGE.FT_PURGE_RX) != 0)
            {
                uint dummy = 0;
                GetRxBytesAvailable(ref dummy);
                _rx.Clear();
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            _in?.Dispose();
            _out?.Dispose();
            _in = _out = null;
            return FT_STATUS.FT_OK;
        }
    }
}
