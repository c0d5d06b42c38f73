using System.Linq;
using System.Text;
using FlasherBL;

namespace Tests.FlasherGUI
{
    /// <summary>
    /// An SM-6000 image as a user would open it: TLV items (tag, 3-byte length), the CRC-16 item
    /// last.
    /// </summary>
    public static class CTestFile
    {
        public static byte[] Sm6000(string description)
        {
            byte[] data = new[]
            {
                Item(0, Encoding.UTF8.GetBytes(description)), Item(0x10, new byte[] { 9 }), Item(0x11, new byte[] { 4 }),
                Item(0x12, new byte[] { 1, 2, 3, 4 }), Item(0x14, new byte[] { 1 }), Item(0x15, Enumerable.Repeat((byte)0xA5, 384).ToArray()),
                Item(2, new byte[2]),
            }.SelectMany(x => x).ToArray();
            ushort crc = CUtils.CalculateCrc16(data, 0);
            data[data.Length - 2] = (byte)(crc >> 8);
            data[data.Length - 1] = (byte)crc;
            return data;
        }

        private static byte[] Item(byte tag, byte[] value)
        {
            return new[] { tag, (byte)(value.Length >> 16), (byte)(value.Length >> 8), (byte)value.Length }.Concat(value).ToArray();
        }
    }
}
