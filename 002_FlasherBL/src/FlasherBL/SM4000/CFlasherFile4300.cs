/*
 * Parses a 4300-series TLV firmware file the same way as the 4000 parser: it verifies the CRC-16,
 * then reads the description, a 2- to 4-byte version, a 16-byte init vector and one image. Tag 32
 * marks an application image and tag 33 a bootloader image. The constructor stores the chosen
 * image bytes and type for GetDetailedInfo to report.
 */
using FlasherBL.Reader;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
namespace FlasherBL.SM4000
{
    public class CFlasherFile4300 : CFlasherFile
    {
        public enum EImageType : byte
        {
            Application,
            Bootloader
        }

        public uint Version { get; private set; }
        public string VersionStr { get; private set; }
        public byte[] FirmwareImage { get; private set; }
        public EImageType FirmwareImageType { get; private set; }
        public byte[] InitVector { get; private set; }
        public CFlasherFile4300(string fileName) : base(fileName, 0x40000, ".bin")
        {
            byte[] buffer = File.ReadAllBytes(fileName);
            CTlv tlvFlasher = new CTlv(buffer, CTlv.ELenWidth.THREE_BYTES);
            var listItems = tlvFlasher.CheckGetItems(2, 1, 1, 2, 2, true);

            // The last two bytes are zeroed before the CRC is computed over the whole buffer,
            // after the stored checksum has already been read above.
            buffer[buffer.Length - 1] = 0;
            buffer[buffer.Length - 2] = 0;
            if ((ushort)listItems[0] != CUtils.CalculateCrc16(buffer, 0))
            {
                throw new Exception("Checksum mismatch");
            }
            listItems = tlvFlasher.CheckGetItems(0, 1, 1, 1, 100, false);
            Description = (string)listItems[0];
            listItems = tlvFlasher.CheckGetItems(35, 1, 1, 2, 4, false);
            // The same actual length is passed to both conversions, so a 2-byte version is read
            // and formatted as two bytes and a 4-byte one as four.
            Version = CUtils.ArrayToUInt32(listItems[0].Value.ToArray(), 0, listItems[0].Value.Length, true);
            VersionStr = CUtils.VersionUIntToString(Version, listItems[0].Value.Length, true);
            listItems = tlvFlasher.CheckGetItems(34, 1, 1, 16, 16, false);
            InitVector = listItems[0].Value.ToArray();
            // When tag 32 is present it decides the type, and the result of the tag 33 call is
            // thrown away so that listItems keeps the tag 32 item.
            listItems = tlvFlasher.CheckGetItems(32, 0, 1, 0, 262144, false);
            if (listItems.Count > 0)
            {
                //Application image
                FirmwareImageType = EImageType.Application;
                tlvFlasher.CheckGetItems(33, 0, 0, 0, 0, false);
            }
            else
            {
                //Bootloader image
                FirmwareImageType = EImageType.Bootloader;
                // With no application tag, tag 33 is requested as exactly one item and becomes the
                // bootloader image.
                listItems = tlvFlasher.CheckGetItems(33, 1, 1, 0, 262144, false);
            }
            FirmwareImage = listItems[0].Value.ToArray();
        }

        public override string GetDetailedInfo()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("BT-4000 image version:\t{0}\r\n", VersionStr);
            sb.AppendFormat("BT-4000 image type:\t{0}\r\n", FirmwareImageType.ToString());
            return sb.ToString();
        }
    }
}
