// STAND-IN for the WinUSB wrapper MadWizard.WinUSBNet, which no package registry serves. It
// replaces the real library only on these Linux/Mono machines and has only the members that
// FlasherBL calls. Point it at the reader stand-in with WINUSB_STANDIN_PTY=<tty path> (a pty
// such as a socat end): then GetDevices lists one device (manufacturer "Stand-in", product
// "Reader stand-in", serial SI000001, VID 0x1209, PID 0x0001) whose one interface has a bulk
// IN and OUT pipe moving the bytes through that tty. Unset, no device is listed.
using System;
using System.Diagnostics;
using System.IO;

namespace MadWizard.WinUSBNet
{
    public class USBException : Exception
    {
        public USBException(string message) : base(message)
        {
        }
    }

    public class USBDeviceInfo
    {
        internal string PtyPath;
    }

    public class USBDeviceDescriptor
    {
        public string Manufacturer { get; internal set; }
        public string Product { get; internal set; }
        public string SerialNumber { get; internal set; }
        public int VID { get; internal set; }
        public int PID { get; internal set; }
    }

    public class USBDevice : IDisposable
    {
        private readonly FileStream _in;
        private readonly FileStream _out;

        public USBDeviceDescriptor Descriptor { get; }
        public USBInterfaceCollection Interfaces { get; }

        /// <summary>
        /// The stand-in lists its one device whatever the interface GUID.
        /// </summary>
        [Obsolete("Use the overload that takes a Guid")]
        public static USBDeviceInfo[] GetDevices(string guidString)
        {
            string path = Environment.GetEnvironmentVariable("WINUSB_STANDIN_PTY");
            return string.IsNullOrEmpty(path) ? new USBDeviceInfo[0] : new[] { new USBDeviceInfo { PtyPath = path } };
        }

        public USBDevice(USBDeviceInfo deviceInfo)
        {
            Descriptor = new USBDeviceDescriptor { Manufacturer = "Stand-in", Product = "Reader stand-in", SerialNumber = "SI000001", VID = 0x1209, PID = 0x0001 };
            // Raw, no echo, and reads that return after at most 0.1 s (min 0 time 1), so a pending
            // pipe read notices Abort.
            Process stty = Process.Start(new ProcessStartInfo("stty", "-F " + deviceInfo.PtyPath + " raw -echo min 0 time 1") { UseShellExecute = false });
            stty.WaitForExit();
            _in = new FileStream(deviceInfo.PtyPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            _out = new FileStream(deviceInfo.PtyPath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            Interfaces = new USBInterfaceCollection(new USBInterface(new USBPipe(_in), new USBPipe(_out)));
        }

        public void Dispose()
        {
            _in.Dispose();
            _out.Dispose();
        }
    }

    public class USBInterfaceCollection
    {
        private readonly USBInterface _interface;

        internal USBInterfaceCollection(USBInterface iface)
        {
            _interface = iface;
        }

        public USBInterface this[int index]
        {
            get { return _interface; }
        }
    }

    public class USBInterface
    {
        public USBPipe InPipe { get; }
        public USBPipe OutPipe { get; }

        internal USBInterface(USBPipe inPipe, USBPipe outPipe)
        {
            InPipe = inPipe;
            OutPipe = outPipe;
        }
    }

    public class USBPipe
    {
        private readonly FileStream _stream;
        private volatile bool _aborted;

        internal USBPipe(FileStream stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// Blocks until some bytes arrive; throws once the pipe is aborted.
        /// </summary>
        public int Read(byte[] buffer)
        {
            while (!_aborted)
            {
                int n = _stream.Read(buffer, 0, buffer.Length);
                if (n > 0)
                {
                    return n;
                }
            }
            throw new USBException("Pipe transfer aborted");
        }

        public void Write(byte[] buffer, int offset, int length)
        {
            _stream.Write(buffer, offset, length);
            _stream.Flush();
        }

        public void Abort()
        {
            _aborted = true;
        }
    }
}
