/*
 * Moves raw reader bytes over an FTDI USB serial device through the FTD2XX_NET wrapper. Connect
 * opens the device by the serial number cut from Name and sets the baud rate and framing. The
 * other members use that handle, so Connect must come first. Every driver call goes through Check,
 * which turns any status other than FT_OK into an IOException.
 */
using System;
using System.IO;
using FTD2XX_NET;

namespace FlasherBL.Reader
{
    /// <summary>
    /// Reader on an FTDI USB serial device through the D2XX driver, 8N1 at the chosen baud rate.
    /// </summary>
    public class CFtdiReader : CReaderBase
    {
        #region Members
        private FTDI _ftdi;

        public override int Port
        {
            get { return 2; }
        }

        public override int BytesToRead
        {
            get
            {
                uint available = 0;
                Check(_ftdi.GetRxBytesAvailable(ref available));
                return (int)available;
            }
        }
        #endregion

        #region Methods
        public override void Connect()
        {
            // The timeout is reset even when the device is already open; a repeated Connect keeps
            // the open handle and its earlier settings.
            ReadTimeout = DefaultReadTimeout;
            if (_ftdi != null)
            {
                return;
            }
            FTDI ftdi = new FTDI();
            // Name is "FTDI: description, S/N: serial".
            string serial = Name.Substring(Name.LastIndexOf("S/N: ") + 5);
            Check(ftdi.OpenBySerialNumber(serial));
            // The handle is stored before the settings are applied, so if SetBaudRate or
            // uint.Parse of Baudrate throws, the device stays open and a later Disconnect still
            // closes it.
            _ftdi = ftdi;
            Check(_ftdi.SetBaudRate(uint.Parse(Baudrate)));
            Check(_ftdi.SetDataCharacteristics(FTDI.FT_DATA_BITS.FT_BITS_8, FTDI.FT_STOP_BITS.FT_STOP_BITS_1, FTDI.FT_PARITY.FT_PARITY_NONE));
        }

        public override void Disconnect()
        {
            if (_ftdi != null)
            {
                _ftdi.Close();
                _ftdi = null;
            }
        }

        public override void DiscardInBuffer()
        {
            Check(_ftdi.Purge(FTDI.FT_PURGE.FT_PURGE_RX));
        }

        public override void DiscardOutBuffer()
        {
            Check(_ftdi.Purge(FTDI.FT_PURGE.FT_PURGE_TX));
        }

        protected override void WriteBytes(byte[] buffer, int offset, int count)
        {
            // The driver writes from the start of the buffer, so the range is copied out first.
            byte[] data = new byte[count];
            Array.Copy(buffer, offset, data, 0, count);
            uint written = 0;
            Check(_ftdi.Write(data, count, ref written));
        }

        protected override int ReadBytes(byte[] buffer, int offset, int count)
        {
            byte[] data = new byte[count];
            uint read = 0;
            Check(_ftdi.Read(data, (uint)count, ref read));
            // Only as many bytes as the driver reports are copied into the caller's buffer, and
            // the returned count tells CReaderBase.Read how far to advance.
            Array.Copy(data, 0, buffer, offset, read);
            return (int)read;
        }

        private void Check(FTDI.FT_STATUS status)
        {
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new IOException("FTDI " + Name + ": " + status);
            }
        }
        #endregion
    }
}
