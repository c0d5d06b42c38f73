using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MadWizard.WinUSBNet;

namespace FlasherBL.Reader
{
    /// <summary>
    /// Reader on a WinUSB device with one bulk IN and one bulk OUT pipe; the line speed is fixed,
    /// so Baudrate is not used. A background thread keeps reading the IN pipe into a queue, so
    /// that BytesToRead does not block.
    /// </summary>
    public class CUsbReader : CReaderBase
    {
        #region Members
        // Interface GUID of the reader, the same one CUtils.GetAvailableUsbPorts lists.
        private const string ReaderGuid = @"{60beef25-e926-4b32-847d-aa6172b2e7a4}";

        private USBDevice _device;
        private USBPipe _inPipe;
        private USBPipe _outPipe;
        private Thread _rxThread;
        private readonly Queue<byte> _rx = new Queue<byte>();

        public override int Port
        {
            get { return 1; }
        }

        public override int BytesToRead
        {
            get { lock (_rx) { return _rx.Count; } }
        }
        #endregion

        #region Methods
        public override void Connect()
        {
            ReadTimeout = DefaultReadTimeout;
            if (_device != null)
            {
                return;
            }
#pragma warning disable CS0618 // Type or member is obsolete
            // Name ends with "S/N: " and the serial number as CUtils.GetAvailableUsbPorts shows it:
            // without control characters and cut to its last 16, so the device is found by that.
            foreach (USBDeviceInfo info in USBDevice.GetDevices(ReaderGuid))
            {
                USBDevice device = new USBDevice(info);
                string serial = new string(device.Descriptor.SerialNumber.Where(c => !char.IsControl(c)).ToArray());
                if (Name.EndsWith(serial.Substring(Math.Max(0, serial.Length - 16))))
                {
                    _device = device;
                    break;
                }
                device.Dispose();
            }
#pragma warning restore CS0618 // Type or member is obsolete
            if (_device == null)
            {
                throw new InvalidOperationException("USB reader not found: " + Name);
            }
            _inPipe = _device.Interfaces[0].InPipe;
            _outPipe = _device.Interfaces[0].OutPipe;
            _rx.Clear();
            _rxThread = new Thread(ReceiveLoop) { IsBackground = true };
            _rxThread.Start();
        }

        public override void Disconnect()
        {
            if (_device == null)
            {
                return;
            }
            // Aborting the IN pipe ends the pending read and with it the receive thread.
            _inPipe.Abort();
            _rxThread.Join();
            _device.Dispose();
            _device = null;
        }

        public override void DiscardInBuffer()
        {
            lock (_rx) { _rx.Clear(); }
        }

        public override void DiscardOutBuffer()
        {
            // Pipe writes return only when sent, so nothing waits to be discarded.
        }

        protected override void WriteBytes(byte[] buffer, int offset, int count)
        {
            _outPipe.Write(buffer, offset, count);
        }

        protected override int ReadBytes(byte[] buffer, int offset, int count)
        {
            lock (_rx)
            {
                int n = Math.Min(count, _rx.Count);
                for (int i = 0; i < n; ++i)
                {
                    buffer[offset + i] = _rx.Dequeue();
                }
                return n;
            }
        }

        private void ReceiveLoop()
        {
            byte[] buffer = new byte[512];
            try
            {
                while (true)
                {
                    int n = _inPipe.Read(buffer);
                    lock (_rx)
                    {
                        for (int i = 0; i < n; ++i)
                        {
                            _rx.Enqueue(buffer[i]);
                        }
                    }
                }
            }
            catch (USBException)
            {
                // Abort from Disconnect, or the device is gone: Read then times out.
            }
        }
        #endregion
    }
}
