using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FlasherBL;
using FlasherBL.Reader;
using Tests.Files;
using Xunit;

namespace Tests.Reader
{
    /// <summary>
    /// Downloads through CFlasherFactory and CSerialReader over a pty to the reader stand-in.
    /// </summary>
    public class DownloadTests
    {
        /// <summary>
        /// Chip ID bytes 0x21 to 0x30.
        /// </summary>
        private static readonly byte[] ChipId = Enumerable.Range(0x21, 16).Select(i => (byte)i).ToArray();
        /// <summary>
        /// 32 uppercase hex characters without dashes, the form passed after --chip-id.
        /// </summary>
        private static readonly string ChipIdHex = BitConverter.ToString(ChipId).Replace("-", "");

        /// <summary>
        /// SM-6000 image of 520 bytes (a shorter last block) for OS PID 9 on HW_PID 4, listing the
        /// stand-in's serial number.
        /// </summary>
        private static byte[] Image6000()
        {
            // Item 0x13 carries only the first 8 chip ID bytes, 0x21 to 0x28.
            return CTestFiles.Image6000(4, 9, 0x01020304, 520, CTestFiles.Item(0x13, ChipId.Take(8).ToArray()));
        }

        /// <summary>
        /// Runs the download like FormMain, answering each question with answer, through reader
        /// (default: a serial reader on the stand-in's pty), then checks that the next Connect of
        /// that reader starts from the default read timeout. Returns the result, the message and
        /// the captions of the questions asked.
        /// </summary>
        internal static (CFlasher.EResult Result, string Message, string Questions) Download(CReaderStandIn standIn, byte[] image,
            DialogResult answer = DialogResult.OK, Action<CFlasher, string> progress = null, CReaderBase reader = null)
        {
            string file = Path.Combine(Path.GetDirectoryName(standIn.HostPort), "image.bin");
            File.WriteAllBytes(file, image);
            CFlasher flasher = CFlasherFactory.Instance.GetFlasher(file);
            ManualResetEventSlim done = new ManualResetEventSlim();
            (CFlasher.EResult, string, string) result = (CFlasher.EResult.Error, null, "");
            // result is captured by the handlers, so their assignments change the same tuple that
            // is returned. If TaskCompletedEvent never fires, the Wait assertion fails before the
            // starting Error value could be returned.
            flasher.TaskCompletedEvent += (r, m) => { result.Item1 = r; result.Item2 = m; done.Set(); };
            // Every query gets the same answer; captions pile up with ';' after each, e.g.
            // "Firmware Download;".
            flasher.UserQueryEvent += (m, caption, b, i) => { result.Item3 += caption + ";"; return answer; };
            // The flasher is passed along so a progress callback can set Cancelled or stop the
            // reader at a chosen message.
            flasher.ProgressChangedEvent += (p, m) => progress?.Invoke(flasher, m);
            reader = reader ?? standIn.CreateSerialReader();
            flasher.Download(null, reader);
            // Completion is only signalled through TaskCompletedEvent, so the test waits up to 30
            // s for it.
            Assert.True(done.Wait(30000), "download did not end");
            // The same reader object is reconnected, so any read timeout it kept from the download
            // would show here.
            reader.Connect();
            Assert.Equal(CReaderBase.DefaultReadTimeout, reader.ReadTimeout);
            reader.Disconnect();
            return result;
        }

        #region Downloads
        [Fact]
        public void Sm6000ImageIsInstalledAfterReset()
        {
            // Options are joined with spaces into one command line, so a string holding several
            // switches works like separate ones. The reader starts with OS PID 1 while the image
            // carries 9.
            using (CReaderStandIn standIn = new CReaderStandIn("--hw-pid 4 --os-pid 1 --chip-id", ChipIdHex))
            {
                Assert.Equal((CFlasher.EResult.Ok, "Download successfully completed", "Firmware Download;"), Download(standIn, Image6000()));
                Assert.Contains("SM-6000 image of 520 bytes installed, OS PID 0x09", standIn.Output);
                // RUNNING shows that the reader came back up after the reset that installs the
                // image.
                Assert.Contains("APPL_STATE: state RUNNING", standIn.Output);
            }
        }

        [Fact]
        public void Sm4300BootloaderImageIsFinalized()
        {
            using (CReaderStandIn standIn = new CReaderStandIn())
            {
                Assert.Equal((CFlasher.EResult.Ok, "Download successfully completed", "BT-4000 Bootloader Download;"),
                    Download(standIn, CTestFiles.Image4300(true)));
                // The start command must carry an IV of sixteen 0x11 bytes.
                Assert.Contains("BLE_FW_DL_START: IV " + string.Concat(Enumerable.Repeat("11", 16)), standIn.Output);
                Assert.Contains("BT-4000 bootloader image of 256 bytes finalized", standIn.Output);
            }
        }

        /// <summary>
        /// Only the key image raises a query ("Key Download"); the application image raises none.
        /// </summary>
        [Theory]
        [InlineData(false, "application", "")]
        [InlineData(true, "key", "Key Download;")]
        public void Sm4000ImageIsWrittenByBootloader(bool key, string kind, string questions)
        {
            // The image length given to the bootloader is 384, the length the output line must
            // report.
            using (CReaderStandIn standIn = new CReaderStandIn("--bootloader --restart-ms 200 --target-id 8 --boot-version 0100",
                "--min-app-version 00010000 --image-length 384"))
            {
                Assert.Equal((CFlasher.EResult.Ok, "Download successfully completed", questions), Download(standIn, CTestFiles.Image4000(key, 8)));
                Assert.Contains(string.Format("Bootloader: {0} image of 384 bytes written", kind), standIn.Output);
            }
        }
        #endregion

        #region Error paths
        /// <summary>
        /// Each row gives an option that makes the reader fail and the message the flasher must
        /// report. --hw-pid 1 clashes with the image's HW_PID 4.
        /// </summary>
        [Theory]
        [InlineData("--fail-cmd 0xE2:0x81", "Status error 0x81 in FWDL_DATA response: OS product change not allowed if VCP key is set")]
        [InlineData("--bad-fcs-cmd 0xE0", "Checksum error on received frame")]
        [InlineData("--hw-pid 1", "Product mismatch. Download not possible to target HW_PID SC-5100.")]
        public void Sm6000DownloadFails(string options, string message)
        {
            using (CReaderStandIn standIn = new CReaderStandIn(options, "--chip-id", ChipIdHex))
            {
                var dl = Download(standIn, Image6000());
                Assert.Equal((CFlasher.EResult.Error, message), (dl.Result, dl.Message));
                // A failed download must stop before the reader is reset.
                Assert.DoesNotContain("reset", standIn.Output);
            }
        }

        /// <summary>
        /// Row one cancels during block 2: the reader has taken a 256-byte FWDL_DATA but never logs
        /// "384 bytes". Row two stretches the restart to 15 s so the cancel lands while the flasher
        /// waits: the reset happened but RUNNING never appears.
        /// </summary>
        [Theory]
        [InlineData("", "Downloading block 2 ..", "FWDL_DATA: 256 bytes received", "384 bytes")]
        // Cancel while the reader restarts after the reset
        [InlineData("--restart-ms 15000", "Waiting 20 seconds for firmware update completion ..", "APPL_STATE: reset", "state RUNNING")]
        public void CancelStopsDownload(string options, string cancelAt, string done, string notDone)
        {
            using (CReaderStandIn standIn = new CReaderStandIn(options, "--chip-id", ChipIdHex))
            {
                // |= keeps Cancelled true once set, and the comparison is true only at the exact
                // progress message named by cancelAt.
                var dl = Download(standIn, Image6000(), DialogResult.OK, (flasher, message) => flasher.Cancelled |= message == cancelAt);
                Assert.Equal((CFlasher.EResult.Cancelled, "Firmware download cancelled"), (dl.Result, dl.Message));
                Assert.Contains(done, standIn.Output);
                Assert.DoesNotContain(notDone, standIn.Output);
            }
        }

        [Fact]
        public void Sm4000BlockWithoutAcknowledgeFailsDownload()
        {
            using (CReaderStandIn standIn = new CReaderStandIn("--bootloader --restart-ms 200 --target-id 8 --boot-version 0100",
                "--min-app-version 00010000 --image-length 384"))
            {
                var dl = Download(standIn, CTestFiles.Image4000(false, 8), DialogResult.OK, (flasher, message) =>
                {
                    if (message == "Downloading block 1 ..")
                    {
                        standIn.StopReader();
                    }
                });
                Assert.Equal((CFlasher.EResult.Error, "Bootloader acknowledge timed out"), (dl.Result, dl.Message));
            }
        }

        [Fact]
        public void CancelledBootloaderQuestionStopsDownload()
        {
            using (CReaderStandIn standIn = new CReaderStandIn())
            {
                // Cancel on the bootloader question must end the download before the start command
                // is sent.
                var dl = Download(standIn, CTestFiles.Image4300(true), DialogResult.Cancel);
                Assert.Equal((CFlasher.EResult.Cancelled, "Firmware download cancelled"), (dl.Result, dl.Message));
                Assert.DoesNotContain("BLE_FW_DL_START", standIn.Output);
            }
        }
        #endregion
    }
}
