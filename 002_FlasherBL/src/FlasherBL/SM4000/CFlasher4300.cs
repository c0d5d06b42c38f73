/*
 * Flashes an image with command frames. It sets the device to idle, sends start with the image's
 * initialization vector, sends the image in 128-byte blocks, finalizes with the image type and
 * sets the device to idle again. Each step waits for its reply through TxRx, and the finally block
 * disconnects the reader on every path.
 */
using FlasherBL.Reader;
using System;
using System.Windows.Forms;

namespace FlasherBL.SM4000
{
    public class CFlasher4300 : CFlasher
    {
        public override uint[] SupportedBaudrates
        {
            get { return new uint[] { 38400, 115200 }; }
        }

        public override bool SupportsUsb
        {
            get { return false; }
        }

        public CFlasher4300(string fileName)
        {
            FlasherFile = new CFlasherFile4300(fileName);
        }

        protected override string DoDownload()
        {
            try
            {

                CFlasherFile4300 fw = (CFlasherFile4300)FlasherFile;

                ReportProgress(0, "Connecting reader ..");
                Reader.Connect();

                ReportProgress(0, "Setting SM-4300 to idle ..");
                new CApplState(Reader, CApplState.ESubCmd.IDLE).TxRx();

                // A bootloader image needs the user's confirmation; declining ends the download
                // through ThrowByDialogCancel.
                if (fw.FirmwareImageType == CFlasherFile4300.EImageType.Bootloader)
                {
                    if (QueryUser("Downloading a new BT-4000 Bootloader will invalidate any currently installed Application. " +
                        "Thus, the BT-4000 Application needs to be reinstall after Bootloader replacement." +
                        "\n\nProceed with Bootloader download?",
                        "BT-4000 Bootloader Download", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                    {
                        ThrowByDialogCancel("Bootloader download cancelled");
                    }
                }

                float progress = 1;
                ReportProgress((int)progress, String.Format("Starting BT-4000 {0} download ..", fw.FirmwareImageType.ToString()));
                // Start gets a longer 6000 ms read timeout than the 3000 ms used for each data
                // block.
                Reader.ReadTimeout = 6000;
                new CSwUpdateStart(Reader, fw.InitVector).TxRx();

                Reader.ReadTimeout = 3000;
                int blocks = fw.FirmwareImage.Length / 128;
                progress = 5f;
                for (int block = 0; block < blocks; block++)
                {
                    CheckForCancel();
                    // Spreads the distance still left to 97 evenly over the blocks still left, so
                    // the last block lands exactly on 97. With 4 blocks starting from 5, the
                    // values are 28, 51, 74 and 97.
                    progress += (97 - progress) / (blocks - block);
                    ReportProgress((int)progress, String.Format("Downloading block {0} ..", block + 1));
                    // Block n is image bytes n*128 through n*128+127.
                    byte[] data = new CByteArray(fw.FirmwareImage).GetRange(block * 128, 128);
                    new CSwUpdateData(Reader, data).TxRx();
                }

                ReportProgress(98, "Finalizing download ..");
                new CSwUpdateFinalize(Reader, (byte)fw.FirmwareImageType).TxRx();
                ReportProgress(99, "Setting BT-4000 asleep ..");
                new CApplState(Reader, CApplState.ESubCmd.IDLE).TxRx();
                ReportProgress(100, "Download done");
                return "Download successfully completed";
            }
            finally
            {
                Reader.Disconnect();
            }
        }
    }
}
