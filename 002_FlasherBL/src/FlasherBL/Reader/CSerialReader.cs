/*
 * Moves raw reader bytes over a SerialPort that Connect opens with Name and Baudrate. The other
 * members use that port, so they need Connect first and fail after Disconnect sets it to null.
 */
using System;
using System.IO.Ports;

namespace FlasherBL.Reader
{
    /// <summary>
    /// Reader on a serial COM port, 8N1 at the chosen baud rate. Received bytes are polled, since
    /// SerialPort.DataReceived is not raised on every platform.
    /// </summary>
    public class CSerialReader : CReaderBase
    {
        private SerialPort _port;

        public override int Port
        {
            get { return 0; }
        }

        public override int BytesToRead
        {
            get { return _port.BytesToRead; }
        }

        public override void Connect()
        {
            ReadTimeout = DefaultReadTimeout;
            // An open port is reused as it is, so a changed Name or Baudrate takes effect only
            // after Disconnect.
            if (_port != null && _port.IsOpen)
            {
                return;
            }
            _port = new SerialPort(Name, Convert.ToInt32(Baudrate), Parity.None, 8, StopBits.One);
            _port.Open();
        }

        public override void Disconnect()
        {
            if (_port != null)
            {
                _port.Close();
                _port = null;
            }
        }

        public override void DiscardInBuffer()
        {
            _port.DiscardInBuffer();
        }

        public override void DiscardOutBuffer()
        {
            _port.DiscardOutBuffer();
        }

        protected override void WriteBytes(byte[] buffer, int offset, int count)
        {
            _port.Write(buffer, offset, count);
        }

        protected override int ReadBytes(byte[] buffer, int offset, int count)
        {
            // CReaderBase.Read asks only for bytes that BytesToRead already reports, so this call
            // returns without waiting.
            return _port.Read(buffer, offset, count);
        }
    }
}
