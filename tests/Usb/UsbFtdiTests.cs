using System;
using FlasherBL;
using FlasherBL.Reader;
using Tests.Files;
using Tests.Reader;
using Xunit;

namespace Tests.Usb
{
    /// <summary>
    /// CUsbReader and CFtdiReader on the stand-ins of MadWizard.WinUSBNet and FTD2XX_NET, pointed
    /// at the reader stand-in by WINUSB_STANDIN_PTY / FTDI_STANDIN_PTY. The variables are process
    /// wide, so every test that sets them is in this class; the stubs read them on each call.
    /// </summary>
    public class UsbFtdiTests
    {
        /// <summary>
        /// Runs test with variable naming the pty of a reader stand-in; clears it afterwards.
        /// </summary>
        private static void WithStandIn(string variable, Action<CReaderStandIn> test)
        {
            using (CReaderStandIn standIn = new CReaderStandIn("--restart-ms 200"))
            {
                Environment.SetEnvironmentVariable(variable, standIn.HostPort);
                try
                {
                    test(standIn);
                }
                finally
                {
                    Environment.SetEnvironmentVariable(variable, null);
                }
            }
        }

        /// <summary>
        /// Downloads an SM-6000 image of 384 bytes (same PIDs as the stand-in, any serial number).
        /// </summary>
        private static void Download(CReaderStandIn standIn, CReaderBase reader)
        {
            var dl = DownloadTests.Download(standIn, CTestFiles.Image6000(4, 4), reader: reader);
            Assert.Equal((CFlasher.EResult.Ok, "Download successfully completed"), (dl.Result, dl.Message));
            Assert.Contains("SM-6000 image of 384 bytes installed", standIn.Output);
        }

        [Fact]
        public void Sm6000DownloadThroughUsbReader()
        {
            WithStandIn("WINUSB_STANDIN_PTY", standIn =>
            {
                CUsbInfo info = new CUsbInfo();
                string[] ports = CUtils.GetAvailableUsbPorts(info);
                Assert.Equal(new[] { "USB: Stand-in, Reader stand-in, S/N: SI000001" }, ports);
                Assert.Equal(new[] { "SI000001" }, info.UsbSerialNumbers);
                Assert.Single(info.UsbDeviceInfo);
                Assert.Contains("USB Vendor ID:\t0x1209", info.UsbDeviceInfo[0]);
                // The USB reader needs no baud rate
                Download(standIn, new CUsbReader { Name = ports[0] });
            });
            Assert.Empty(CUtils.GetAvailableUsbPorts(new CUsbInfo()));
        }

        [Fact]
        public void Sm6000DownloadThroughFtdiReader()
        {
            WithStandIn("FTDI_STANDIN_PTY", standIn =>
            {
                bool dllNotFound = true;
                string[] ports = CUtils.GetAvailableFtdiPorts(ref dllNotFound);
                Assert.Equal(new[] { "FTDI: Reader stand-in, S/N: SI000001" }, ports);
                Assert.False(dllNotFound);
                Download(standIn, new CFtdiReader { Name = ports[0], Baudrate = "115200" });
            });
            bool missing = false;
            Assert.Empty(CUtils.GetAvailableFtdiPorts(ref missing));
            Assert.True(missing);
        }
    }
}
