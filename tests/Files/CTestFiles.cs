using System;
using System.IO;
using System.Linq;
using System.Text;
using FlasherBL;

namespace Tests.Files
{
    /// <summary>
    /// Builds flasher files as their parsers read them: TLV items, and for images the CRC-16 as
    /// the last item.
    /// </summary>
    public static class CTestFiles
    {
        public static byte[] Item(byte tag, byte[] value, int lenWidth = 3)
        {
            return new[] { tag }.Concat(CUtils.UIntToArray((uint)value.Length, lenWidth, true)).Concat(value).ToArray();
        }

        public static byte[] Text(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public static byte[] Filled(int length, byte value)
        {
            return Enumerable.Repeat(value, length).ToArray();
        }

        /// <summary>
        /// Joins the items and appends the CRC item (tag 2), computed over the file with the CRC
        /// value zeroed.
        /// </summary>
        public static byte[] Image(params byte[][] items)
        {
            byte[] data = items.SelectMany(x => x).Concat(Item(2, new byte[2])).ToArray();
            ushort crc = CUtils.CalculateCrc16(data, 0);
            data[data.Length - 2] = (byte)(crc >> 8);
            data[data.Length - 1] = (byte)crc;
            return data;
        }

        public static byte[] Image6000(byte hwPid = 4, byte osPid = 9, uint osVersion = 0x01020304, int imageSize = 384, params byte[][] extra)
        {
            return Image(new[] { Item(0, Text("SM-6000 test image")), Item(0x10, new[] { osPid }), Item(0x11, new[] { hwPid }),
                Item(0x12, CUtils.UIntToArray(osVersion, 4, true)), Item(0x14, new byte[] { 1 }), Item(0x15, Filled(imageSize, 0xA5)) }
                .Concat(extra).ToArray());
        }

        public static byte[] Image4300(bool bootloader = false)
        {
            return Image(Item(0, Text("BT-4000 test image")), Item(35, new byte[] { 1, 2, 3 }), Item(34, Filled(16, 0x11)),
                Item((byte)(bootloader ? 33 : 32), Filled(256, 0x5A)));
        }

        public static byte[] Image4000(bool key = false, byte targetId = 1)
        {
            return Image(Item(0, Text("SM-4000 test image")), Item(3, new[] { targetId }), Item(4, new byte[] { 0, 2, 0, 1 }),
                Item(6, new byte[] { 1, 0 }), Item((byte)(key ? 102 : 85), Filled(384, 0x3C)));
        }

        /// <summary>
        /// A VCP package for platform 2 (6000 series) with a description, a firmware image of
        /// imageSize bytes (meta tag 30 before image tag 29) behind the TLV end tag 28.
        /// </summary>
        public static byte[] Vcp(bool withMeta = true, int imageSize = 256)
        {
            return Vcp(2, new byte[0][], withMeta, (29, Filled(imageSize, 0x77)));
        }

        /// <summary>
        /// A VCP package: designator, description, the tags (items with 1-byte lengths), for each
        /// image its meta tag (30 before image tag 29, 38 before custom binary data tag 37) and
        /// image tag, the end tag 28, then the images' data. Custom binary data ends with 16 bytes
        /// that its meta size leaves out.
        /// </summary>
        public static byte[] Vcp(byte platform, byte[][] tags, bool withMeta, params (byte Tag, byte[] Data)[] images)
        {
            byte[] vcp = Item(1, Text("VCP").Concat(new byte[] { 1, platform }).ToArray(), 1).Concat(Item(6, Text("Test VCP"), 1))
                .Concat(tags.SelectMany(x => x)).ToArray();
            int offset = vcp.Length + images.Sum(x => (withMeta ? (x.Tag == 29 ? 62 : 10) : 0) + 186) + 10;
            foreach ((byte Tag, byte[] Data) image in images)
            {
                byte[] meta = CUtils.UIntToArray((uint)offset, 4, true).Concat(CUtils.UIntToArray((uint)(image.Data.Length - (image.Tag == 29 ? 0 : 16)), 4, true))
                    .Concat(image.Tag == 29 ? new byte[] { 4, 4, 1, 0, 0, 0, 0x10 }.Concat(new byte[45]) : new byte[0]).ToArray();
                vcp = vcp.Concat(withMeta ? Item((byte)(image.Tag + 1), meta, 1) : new byte[0]).Concat(Item(image.Tag, Filled(184, image.Tag), 1)).ToArray();
                offset += image.Data.Length;
            }
            return vcp.Concat(Item(28, new byte[8], 1)).Concat(images.SelectMany(x => x.Data)).ToArray();
        }

        public static string Write(byte[] data, string extension = ".bin")
        {
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + extension);
            File.WriteAllBytes(fileName, data);
            return fileName;
        }
    }
}
