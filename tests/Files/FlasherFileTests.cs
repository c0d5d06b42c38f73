/*
 * Builds firmware files in memory with the CTestFiles helpers, writes them out and checks that
 * CFlasherFactory picks the matching flasher for SM-6000, SM-4300, SM-4000 and VCP content. Each
 * test also checks what the parsed file reports: description, detailed info, baud rates and USB
 * support. A theory damages an SM-6000 image one way per case and requires the CFlasherFile6000
 * constructor to throw with an exact message. A last test requires a VCP package without image
 * meta to be refused.
 */
using System;
using System.IO;
using FlasherBL;
using FlasherBL.SM4000;
using FlasherBL.SM6000;
using FlasherBL.VCP;
using Xunit;
using static Tests.Files.CTestFiles;

namespace Tests.Files
{
    public class FlasherFileTests
    {
        [Fact]
        public void OpensSm6000Image()
        {
            // The extra tag 0x13 item carries eight bytes 1 to 8, which the detailed info must
            // later print as the allowed target serial number 0102030405060708.
            string fileName = Write(Image6000(extra: Item(0x13, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 })));
            CFlasher flasher = CFlasherFactory.Instance.GetFlasher(fileName);

            Assert.IsType<CFlasher6000>(flasher);
            Assert.Equal("SM-6000 test image", flasher.FlasherFile.Description);
            Assert.Equal(fileName, flasher.FlasherFile.Filename);
            // CreationDate must equal the file's last write time in the default ToString form, so
            // the two strings follow the same culture settings of the test run.
            Assert.Equal(File.GetLastWriteTime(fileName).ToString(), flasher.FlasherFile.CreationDate);
            string info = flasher.FlasherFile.GetDetailedInfo();
            Assert.Contains("OS version:\t\t1.2.3.4", info);
            Assert.Contains("OS52", info);
            Assert.Contains("Allowed target HW:\tSM-6300", info);
            Assert.Contains("Allowed target SN:\t0102030405060708", info);
            // Three rates up to 1000000 plus USB support set the SM-6000 flasher apart from the
            // SM-4300 one checked below, which offers two rates and no USB.
            Assert.Equal(new uint[] { 38400, 115200, 1000000 }, flasher.SupportedBaudrates);
            Assert.True(flasher.SupportsUsb);
        }

        [Fact]
        public void OpensSm4300Images()
        {
            // The image is passed to the factory straight from Write, so the flasher kind comes
            // from the file content.
            CFlasher flasher = CFlasherFactory.Instance.GetFlasher(Write(Image4300()));
            Assert.IsType<CFlasher4300>(flasher);
            Assert.Equal("BT-4000 test image", flasher.FlasherFile.Description);
            Assert.Contains("BT-4000 image version:\t1.2.3", flasher.FlasherFile.GetDetailedInfo());
            Assert.Contains("Application", flasher.FlasherFile.GetDetailedInfo());
            Assert.False(flasher.SupportsUsb);
            Assert.Equal(new uint[] { 38400, 115200 }, flasher.SupportedBaudrates);

            // With true, Image4300 yields an image whose detailed info names it a Bootloader
            // rather than an Application.
            Assert.Contains("Bootloader", CFlasherFactory.Instance.GetFlasher(Write(Image4300(true))).FlasherFile.GetDetailedInfo());
        }

        [Fact]
        public void OpensSm4000ApplicationAndKeyImages()
        {
            CFlasher flasher = CFlasherFactory.Instance.GetFlasher(Write(Image4000()));
            Assert.IsType<CFlasher4000>(flasher);
            string info = flasher.FlasherFile.GetDetailedInfo();
            Assert.Contains("Application version:\t0.2.0.1", info);
            Assert.Contains("Min. Bootloader version:\t1.0", info);
            Assert.Contains("Firmware image type:\tApplication", info);
            Assert.Contains("Target reader:\t\tSM-4200", info);
            Assert.False(flasher.SupportsUsb);

            // With true, Image4000 yields an image that the detailed info reports as a Key Image
            // rather than an application.
            Assert.Contains("Key Image", CFlasherFactory.Instance.GetFlasher(Write(Image4000(true))).FlasherFile.GetDetailedInfo());
        }

        [Fact]
        public void OpensVcpPackageWithItsImage()
        {
            // The package is written with a .vcp extension, unlike the images above.
            CFlasher flasher = CFlasherFactory.Instance.GetFlasher(Write(Vcp(), ".vcp"));

            CFlasherFileVCP vcp = Assert.IsType<CFlasherFileVCP>(flasher.FlasherFile);
            Assert.Equal("Test VCP", vcp.Description);
            // The detailed info lists each tag by its number and name, here tag 30.
            Assert.Contains(" 30\tDownload image meta", vcp.GetDetailedInfo());
            // Assert.Single both requires exactly one download item in the package and returns it
            // for the checks below.
            CDownloadItem item = Assert.Single(vcp.itemList);
            Assert.Equal(256, item.ImageSize);
            Assert.Equal(3, item.TagIndex);
            Assert.Equal(new byte[] { 4 }, item.AllowedTargetIDs);
            Assert.Equal("1.0.0.0", item.ImageOsVersionString);
            Assert.Equal(new uint[] { 38400, 115200, 1000000 }, flasher.SupportedBaudrates);
        }

        /// <summary>
        /// Each case damages an SM-6000 file in one way and gives the exact message the constructor
        /// must throw.
        /// </summary>
        [Theory]
        [InlineData("crc", "Checksum mismatch")]
        [InlineData("missing", "Tag 21: 0 items found, 1 to 1 expected")]
        [InlineData("length", "Tag 21: length 383, 384 to 524800 expected")]
        [InlineData("count", "Tag 20: 2 items found, 1 to 1 expected")]
        [InlineData("size", "File exceeds 544768 bytes")]
        [InlineData("extension", "A .bin file is expected")]
        public void DamagedImagesThrow(string fault, string message)
        {
            byte[] data;
            string extension = ".bin";
            switch (fault)
            {
                case "crc":
                    data = Image6000();
                    // XOR with 0xFF flips every bit of byte 10 while keeping the length, so the
                    // stored checksum no longer matches the content.
                    data[10] ^= 0xFF;
                    break;
                case "missing":
                    // The three items have tags 0, 0x11 and 0x14, and none has tag 21 (0x15), so
                    // the count check for tag 21 finds 0 items.
                    data = Image(Item(0, Text("no image")), Item(0x11, new byte[] { 4 }), Item(0x14, new byte[] { 1 }));
                    break;
                case "length":
                    // 383 is one byte below the lower bound of 384 named in the expected message.
                    data = Image6000(imageSize: 383);
                    break;
                case "count":
                    // 0x14 is tag 20; the expected count of 2 shows that Image6000 already holds
                    // one such item, and only one is allowed.
                    data = Image6000(extra: Item(0x14, new byte[] { 1 }));
                    break;
                case "size":
                    // 0x85000 is 544768. The image alone also exceeds the 524800 tag limit, so the
                    // expected message shows that the whole-file size check is reported first.
                    data = Image6000(imageSize: 0x85000);
                    break;
                default:
                    data = Image6000();
                    // The content is a valid image; only the .img extension has to make it fail.
                    extension = ".img";
                    break;
            }
            // ThrowsAny accepts any exception type, so only the message text is pinned down.
            Exception ex = Assert.ThrowsAny<Exception>(() => new CFlasherFile6000(Write(data, extension)));
            Assert.Equal(message, ex.Message);
        }

        [Fact]
        public void VcpImageWithoutMetaThrows()
        {
            // The message must start with the name of the missing meta tag and the tag it should
            // precede; StartsWith leaves room for text after that.
            Exception ex = Assert.ThrowsAny<Exception>(() => CFlasherFactory.Instance.GetFlasher(Write(Vcp(withMeta: false), ".vcp")));
            Assert.StartsWith("Missing tag FWDL_IMAGE_META prior to 29", ex.Message);
        }
    }
}
