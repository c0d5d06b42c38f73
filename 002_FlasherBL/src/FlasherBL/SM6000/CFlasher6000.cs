/*
 * Flashes an SM6000 image through the download command set. DoDownload reads the target info and
 * checks it against the image file: chip PID, image and target OS versions, optional serial
 * numbers, and a change of OS PID. It then sends start and every block with CSwdlData. Afterwards
 * it resets the reader, drops the connection, and reconnects once a second until a GET_STATE
 * command answers, giving up after 21 failed attempts. The finally block disconnects the reader
 * whatever the outcome.
 */
using System.Windows.Forms;
using System;
using System.Linq;
using FlasherBL.Reader;
using System.Diagnostics;
using FlasherBL.SM6000;

namespace FlasherBL.SM6000
{
    public class CFlasher6000 : CFlasher
    {
        #region Members
        public override uint[] SupportedBaudrates
        {
            get
            {
                return new uint[]
                {
                    38400,
                    115200,
                    1000000
                };
            }
        }

        public override bool SupportsUsb
        {
            get { return true; }
        }
        #endregion

        #region Construction

        public CFlasher6000(string fileName)
        {
            FlasherFile = new CFlasherFile6000(fileName);
        }
        #endregion

        #region Methods

        protected override string DoDownload()
        {
            try
            {
                CProgress progress;
                CFlasherFile6000 fw = (CFlasherFile6000)FlasherFile;
                progress = new CProgress(3, 6 + fw.AllowedTargetSNs.Count);

                ReportProgress(progress.Step(), "Connecting target reader ..");
                Reader.Connect();

                ReportProgress(progress.Step(), "Reading target info ..");
                // The image's OS PID goes with the info request.
                CSwdlGetInfo swdlGetinfo = new CSwdlGetInfo(Reader, fw.ImageOsPID);
                swdlGetinfo.TxRx();

                ReportProgress(progress.Step(), "Verifying target product ID ..");
                // The chip PID must appear in the image's list of allowed hardware PIDs.
                if (fw.AllowedTargetIDs.Exists(a => a == swdlGetinfo.ChipPid) == false)
                {
                    throw new Exception(string.Format("Product mismatch. Download not possible to target HW_PID {0}.",
                        CEnumUtils.GetDescription(typeof(CFlasherFile6000.EHwPid), swdlGetinfo.ChipPid)));
                }

                ReportProgress(progress.Step(), "Verifying target minimum image OS version ..");
                // Images whose type sets IgnoreProductID skip this check and the OS PID prompt
                // below.
                if (!fw.IgnoreProductID && fw.ImageOsVersion < swdlGetinfo.MinImgOsVersion)
                {
                    throw new Exception(string.Format("Target reader requires minimum image OS version of V{0}",
                        CUtils.VersionUIntToString(swdlGetinfo.MinImgOsVersion)));
                }

                // The minimum target OS version is enforced only when the target reports both a
                // downloaded PID and a version; a zero in either skips the check.
                if (swdlGetinfo.DownloadedPid != 0 && swdlGetinfo.DownloadedVersion != 0)
                {
                    ReportProgress(progress.Step(), "Verifying minimal target OS version ..");
                    if (fw.MinTargetOsVersion > swdlGetinfo.DownloadedVersion)
                    {
                        throw new Exception(string.Format("Image requires minimum target OS version of V{0}",
                            CUtils.VersionUIntToString(fw.MinTargetOsVersion)));
                    }
                }

                if (fw.AllowedTargetSNs.Count > 0)
                {
                    ReportProgress(progress.Step(), "Reading target SN ..");
                    CGetChipID cmd = new CGetChipID(Reader);
                    cmd.TxRx();

                    ReportProgress(progress.Current, "Verifying target SN ..");
                    // Compares only the first 8 bytes of the chip ID, the same length as the
                    // serial items in the image file.
                    byte[] chipID = new CByteArray(cmd.ChipID).GetRange(0, 8);
                    if (fw.AllowedTargetSNs.Exists(a => a.Equals(chipID)) == false)
                    {
                        throw new Exception(string.Format("Serial number mismatch. " +
                            "Download not possible to target SN {0}", new CByteArray(chipID).ToString()));
                    }
                }

                // Asks only when the PIDs differ; declining throws, and the finally block then
                // disconnects the reader.
                if (!fw.IgnoreProductID && fw.ImageOsPID != swdlGetinfo.DownloadedPid &&
                    QueryUser(string.Format("Downloading will change the OS product ID from {0} to {1}.\n\nProceed with download?",
                    CEnumUtils.GetDescription(typeof(CFlasherFile6000.EOsPid), swdlGetinfo.DownloadedPid),
                    CEnumUtils.GetDescription(typeof(CFlasherFile6000.EOsPid), fw.ImageOsPID)),
                    "Firmware Download", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK)
                {
                    throw new Exception("Firmware download cancelled");
                }

                ReportProgress(progress.Step(), "Starting firmware download ..");
                new CSwdlStart(Reader).TxRx();


                // These timestamps bracket the block loop for the detailed result text.
                DateTime dlStarted = DateTime.Now;
                // A trailing partial block is sent as a shorter last block, so an image of 1000
                // bytes sends 8 blocks, the last of 104 bytes. The file loader requires at least
                // 384 bytes, so there is always a block to send.
                int blocks = (fw.FirmwareImage.Length + 127) / 128;
                progress.Resize(80, blocks);
                for (int block = 0; block < blocks; block++)
                {
                    CheckForCancel();
                    ReportProgress(progress.Step(), "Downloading block " + (block + 1).ToString() + " ..");
                    byte[] data = new CByteArray(fw.FirmwareImage).GetRange(block * 128, Math.Min(128, fw.FirmwareImage.Length - block * 128));
                    // The last-block flag changes the array CSwdlData passes to TxRx for the final
                    // block.
                    new CSwdlData(Reader, data, block == (blocks - 1)).TxRx();
                }
                DateTime dlFinished = DateTime.Now;
                TimeSpan dlElapsed = dlFinished - dlStarted;
 

                ReportProgress(progress.Step(), "Resetting reader ..");
                new CApplState(Reader, CApplState.ESubCmd.RESET).TxRx();

                // The connection stays closed across the reset; each poll below opens it again.
                Reader.Disconnect();

                // Built once and reused for every poll.
                CApplState getState = new CApplState(Reader, CApplState.ESubCmd.GET_STATE);
                int timeoutSeconds = 20;

                progress.Resize(100, timeoutSeconds);
                Stopwatch sw = new Stopwatch();
                sw.Start();

                // Each pass waits until one second has passed since the previous attempt,
                // reconnects with a 500 ms timeout and sends GET_STATE. Any exception counts as a
                // failed attempt, and the first answer leaves the loop.
                while (true)
                {
                    CheckForCancel();
                    try
                    {
                        ReportProgress(progress.Step(), string.Format("Waiting {0} seconds for firmware update completion ..",
                            timeoutSeconds));

                        while (sw.ElapsedMilliseconds < 1000) { } // We should relax for a second
                        sw.Restart();

                        Reader.Connect();
                        Reader.ReadTimeout = 500;

                        getState.TxRx();
                        break;
                    }
                    catch
                    {
                        // Disconnecting after a failure lets the next pass reconnect from scratch.
                        Reader.Disconnect();

                        // Post-decrement allows 21 failed attempts, from 20 down to 0, before
                        // giving up.
                        if (timeoutSeconds-- <= 0)
                        {
                            throw new Exception("No reader response received after firmware update.");
                        }
                    }
                }

                ReportProgress(100, "Download done");
                string result = "Download successfully completed";
                // Detailed mode appends download, update and total times as seconds with
                // milliseconds; 1 min 15.5 s prints as 75.500 s.
                if (CSettingsBL.Instance.VcpFlasherType == CSettingsBL.EVcpFlasherType.Detailed)
                {
                    TimeSpan resetElapsed = (DateTime.Now - dlFinished);
                    TimeSpan totalElapsed =  resetElapsed + dlElapsed;
                                                             
                    result += string.Format("\n\nDownload:\t{0}.{1:D3} s\nUpdate:\t\t{2}.{3:D3} s\nTotal:\t\t{4}.{5:D3} s",
                        dlElapsed.Minutes * 60 + dlElapsed.Seconds, dlElapsed.Milliseconds,
                        resetElapsed.Minutes * 60 + resetElapsed.Seconds, resetElapsed.Milliseconds,
                        totalElapsed.Minutes * 60 + totalElapsed.Seconds, totalElapsed.Milliseconds);
                }
                return result;
            }
            finally
            {
                Reader.Disconnect();
            }
        }
        #endregion
    }
}
