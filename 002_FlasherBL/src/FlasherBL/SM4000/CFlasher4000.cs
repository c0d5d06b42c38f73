/*
 * Flashes a firmware or key image through a serial bootloader that answers with single characters.
 * DoDownload connects and resets the target, then repeats a download request until DownloadRequest
 * has assembled a valid CIdent. It checks the image against the reported target ID and versions,
 * then drives FlashErase and DownloadBlock in polling loops. Those two share _downloadOffset: the
 * first erase poll sets it to zero and each block advances it by 128, so the erase must run before
 * the block loop. WaitAcknowledge reads the one-byte reply for both and turns a read timeout into
 * a false return rather than an exception.
 */
using System;
using FlasherBL.Reader;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace FlasherBL.SM4000
{
    public class CFlasher4000 : CFlasher
    {
        #region Members
        public override uint[] SupportedBaudrates
        {
            get { return new uint[] { 38400, 115200 }; }
        }

        public override bool SupportsUsb
        {
            get { return false; }
        }

        /// <summary>
        /// Position of the next block in the firmware image; the first FlashErase poll resets it
        /// and DownloadBlock advances it.
        /// </summary>
        private int _downloadOffset = 0;
        #endregion

        #region Construction
        public CFlasher4000(string fileName)
        {
            FlasherFile = new CFlasherFile4000(fileName);
        }
        #endregion

        #region Methods
        protected override string DoDownload()
        {
            try
            {
                CFlasherFile4000 fw = (CFlasherFile4000)FlasherFile;
                CProgress progress = new CProgress(100, 100);

                ReportProgress(progress.Step(), "Connecting reader ..");
                Reader.Connect();

                ReportProgress(progress.Step(), "Waiting for Bootloader response (requires board reset) ..");
                CIdent ident = DownloadRequest(true, fw.FirmwareImageType);

                ReportProgress(progress.Step(), "Checking download restrictions ..");
                // Target ID and minimum application version are checked only for application
                // images; the bootloader version check below applies to every image type.
                if (fw.FirmwareImageType == CFlasherFile4000.EImageType.APPL)
                {
                    // An image marked Any_Target skips the ID comparison; otherwise the reported
                    // ID must equal the image's TargetID.
                    if (fw.TargetID != (byte)CFlasherFile4000.ETargetID.Any_Target && fw.TargetID != ident.Id)
                    {
                        string idStr = ident.Id.ToString();
                        if (Enum.IsDefined(typeof(CFlasherFile4000.ETargetID), ident.Id))
                        {
                            idStr = CEnumUtils.GetDescription((CFlasherFile4000.ETargetID)ident.Id);
                        }
                        throw new Exception(string.Format("The Firmware Image cannot be flashed to target reader {0}", idStr));
                    }
                    if (ident.VerMinApp > fw.AppVersion)
                    {
                        throw new Exception(string.Format("The Firmware Image requires at least version {0} to be flashed",
                            ident.VerMinAppStr));
                    }
                }
                if (ident.VerBoot < fw.MinBootVersion)
                {
                    throw new Exception(string.Format("The Firmware Image requires at least target bootloader version {0} to be flashed",
                        CUtils.VersionUIntToString(fw.MinBootVersion, 2)));
                }

                if (fw.FirmwareImageType == CFlasherFile4000.EImageType.KEY &&
                    QueryUser("You are about to replace keys in the Target Reader!\n" +
                    "Please do NOT power off your hardware during key download\n" +
                    "since this may lead to unrecoverable reader damage.\n\n" +
                    "Proceed with key download?",
                    "Key Download", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                {
                    ThrowByDialogCancel("Key download cancelled");
                }

                progress.Resize(30, 15);
                ReportProgress(progress.Step(), "Preparing flash ..");
                int loopCount = 0;
                // FlashErase returns false while the erase is still running; each false pass takes
                // about one second and lets the user cancel.
                while (!FlashErase(ref loopCount))
                {
                    ReportProgress(progress.Step(), string.Format("Preparing flash, {0} seconds to wait ..", 15 - loopCount));
                    CheckForCancel();
                }

                // The step at the start of the download plus one per false return add up to Length
                // / 128, e.g. 3 for a 384-byte image.
                progress.Resize(100, fw.FirmwareImage.Length / 128);
                ReportProgress(progress.Step(), "Start firmware download ..");
                int block = 1;
                // DownloadBlock returns true after sending the block that leaves fewer than 128
                // bytes unsent.
                while (!DownloadBlock(fw.FirmwareImage))
                {
                    ReportProgress(progress.Step(), "Downloading block " + block.ToString() + " ..");
                    CheckForCancel();
                    block++;
                }

                ReportProgress(100, "Download done");
                return "Download successfully completed";
            }
            finally
            {
                Reader.Disconnect();
            }
        }

        /// <summary>
        /// Resets the target when asked, then keeps writing the request and feeding received bytes
        /// to CIdent until it reports Valid. The loop ends only on a valid ident, a cancel, or an
        /// exception from ScanData.
        /// </summary>
        private CIdent DownloadRequest(bool sendReset, CFlasherFile4000.EImageType imageType)
        {
            CIdent ident = new CIdent();
            char[] downloadRequest = new char[20];
            for (int i = 0; i < downloadRequest.Length; i++)
            {
                // The request is 20 copies of one character: 'd' for application images and 'K'
                // for every other image type.
                downloadRequest[i] = imageType == CFlasherFile4000.EImageType.APPL ? 'd' : 'K';
            }

            // This timeout stays set on the reader after the method returns, until WaitAcknowledge
            // sets its own.
            Reader.ReadTimeout = 500;

            Reader.DiscardOutBuffer();

            if (sendReset)
            {
                // Reset target reader
                new CApplState(Reader, CApplState.ESubCmd.RESET).Tx();
            }

            // The request is written again on every pass, so the target keeps receiving it until
            // its whole ident reply has arrived.
            while (!ident.Valid)
            {
                // Send request
                Reader.Write(downloadRequest, 0, downloadRequest.Length);

                // Reads only the bytes already waiting, so a partial reply goes to ScanData and is
                // joined with later bytes there.
                if (Reader.BytesToRead > 0)
                {
                    byte[] response = new byte[Reader.BytesToRead];
                    Reader.Read(response, 0, response.Length, true);
                    ident.ScanData(response);
                }

                CheckForCancel();
            }

            Reader.DiscardOutBuffer();

            return ident;
        }

        /// <summary>
        /// Polls the flash erase once per call. The call with loopCount 0 clears pending input,
        /// sends 'n' and rewinds _downloadOffset. Every call then checks for an 'n' ack with a zero
        /// timeout. Failed polls at loopCount 0 to 30 each sleep one second, and a failed poll at
        /// 31 throws, so the erase gets about 31 seconds.
        /// </summary>
        private bool FlashErase(ref int loopCount)
        {
            if (loopCount == 0)
            {
                Reader.DiscardInBuffer();
                Reader.Write(new char[] { 'n' }, 0, 1); // Start flash erase
                _downloadOffset = 0;
            }
            bool done  = WaitAcknowledge('n', 0);
            if (!done)
            {
                if (loopCount > 30)
                {
                    throw new Exception("Flash erase timed out");
                }
                Thread.Sleep(1000);
            }
            loopCount++;
            return done;
        }

        /// <summary>
        /// Sends the next 128 bytes and waits up to 500 ms for the ack: 'n' asks for more and 'o'
        /// confirms the final block. For a 384-byte image the three calls leave 256, 128 and 0
        /// bytes, so only the third expects 'o' and returns true.
        /// </summary>
        private bool DownloadBlock(byte[] firmwareImage)
        {
            Reader.Write(firmwareImage, _downloadOffset, 128);
            _downloadOffset += 128;

            int bytesRemaining = firmwareImage.Length - _downloadOffset;
            bool done = (bytesRemaining / 128 == 0);
            // A missing ack stops the download.
            if (!WaitAcknowledge(done ? 'o' : 'n', 500)) // Request more or finish download
            {
                throw new Exception("Bootloader acknowledge timed out");
            }

            return done;
        }

        /// <summary>
        /// Reads one reply byte with the given timeout and returns true only when it equals ack. An
        /// 'e' or any other character throws, while a read timeout returns false so callers can
        /// poll. The timeout it sets stays on the reader afterwards.
        /// </summary>
        private bool WaitAcknowledge(char ack, int msec)
        {
            try
            {
                Reader.ReadTimeout = msec;
                byte[] response = new byte[1];
                Reader.Read(response, 0, 1, true);
                char responseChar = Convert.ToChar(response[0]);

                if (responseChar == 'e')
                {
                    throw new Exception("Error returned by bootloader");
                }
                if (responseChar != ack)
                {
                    throw new Exception("Unexpected acknowledge received");
                }
                return true;
            }
            catch (TimeoutException)
            {
                return false;
            }
        }
        #endregion

        #region Classes
        /// <summary>
        /// Assembles the bootloader's ident reply from bytes that may arrive in pieces. A valid
        /// reply is 14 bytes: the ID tag 0x01 with length 1 and the ID, V_BOOT with length 2 and
        /// two bytes, V_MINAPP with length 4 and four bytes, then END.
        /// </summary>
        public class CIdent
        {
            public enum ETag : byte
            {
                V_BOOT = 0x00,
                ID = 0x01,
                V_MINAPP = 0x02,
                END = 0xFF,
            }

            CByteArray _data = new CByteArray();

            public byte Id
            {
                get; private set;
            }

            public UInt16 VerBoot
            {
                get; private set;
            }

            public string VerBootStr
            {
                get { return CUtils.VersionUIntToString(VerBoot, 2); }
            }

            public uint VerMinApp
            {
                get; private set;
            }

            public string VerMinAppStr
            {
                get { return CUtils.VersionUIntToString(VerMinApp); }
            }

            public bool Valid
            {
                get; private set;
            }

            /// <summary>
            /// Appends data and drops everything before the first 0x01 byte, or all bytes when
            /// there is none. It waits for more data until an 0xFF byte is present and at least 14
            /// bytes are held. It then checks the tag and length bytes at fixed positions and
            /// throws on any mismatch, which ends DownloadRequest. On success it fills Id, VerBoot
            /// and VerMinApp and sets Valid.
            /// </summary>
            public void ScanData(byte[] data)
            { 
                _data += data;

                int index = _data.FindIndex(a => a == (byte)ETag.ID);
                if (index < 0)
                {
                    index = _data.Length;
                }
                _data.TrimLeft(index);

                index = _data.FindIndex(a => a == (byte)ETag.END);
                // Until both conditions hold, the bytes stay buffered for the next call.
                if (index < 0 || _data.Length < 14)
                {
                    return;
                }

                if (_data[1] != 0x01 || _data[3] != (byte)ETag.V_BOOT || _data[4] != 0x02 ||
                    _data[7] != (byte)ETag.V_MINAPP || _data[8] != 0x04 || _data[13] != (byte)ETag.END)
                {
                    throw new ArgumentOutOfRangeException("Invalid Bootloader Ident");
                }

                Id = _data[2];
                VerBoot = (UInt16)CUtils.ArrayToUInt32(_data.ToArray(), 5, 2);
                VerMinApp = CUtils.ArrayToUInt32(_data.ToArray(), 9, 4);

                Valid = true;
            }
        }
        #endregion
    }
}
