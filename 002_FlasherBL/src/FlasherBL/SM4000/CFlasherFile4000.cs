/*
 * Parses a 4000-series firmware file stored as TLV items with three-byte lengths, checks its
 * CRC-16, and exposes the description, target ID, version limits and image bytes. The constructor
 * does all the work in a fixed order: checksum first, then description, target ID, the three
 * optional version tags, and finally the image. The image's tag decides whether it is an
 * application or a key image. GetDetailedInfo only formats values the constructor has already
 * stored.
 */
using FlasherBL.Reader;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
namespace FlasherBL.SM4000
{
    public class CFlasherFile4000 : CFlasherFile
    {
        /// <summary>
        /// Values are the raw TargetID bytes from tag 3; GetDetailedInfo looks up the description
        /// text by that byte.
        /// </summary>
        public enum ETargetID : byte
        {
            [Description("SM-4200")]
            SM_4200 = 1,
            [Description("SM-4500")]
            SM_4500 = 2,
            [Description("SM-4200 MMT")]
            SM_4200_MMT = 5,
            [Description("SM-4500 MMT")]
            SM_4500_MMT = 6,
            [Description("SM-4200 BLE")]
            SM_4200_BLE = 7,
            [Description("SC-4300")]
            SM_4300 = 8,
            [Description("SC-4300 MMT")]
            SM_4300_MMT = 9,
            [Description("Any")]
            Any_Target = 255
        }

        /// <summary>
        /// Chosen by which image tag the file holds: tag 85 gives APPL, tag 102 gives KEY.
        /// </summary>
        public enum EImageType : byte
        {
            [Description("Application")]
            APPL,
            [Description("Key Image")]
            KEY
        }

        public uint AppVersion { get; private set; }
        /// <summary>
        /// Formats AppVersion with a four-byte width; when tag 4 is absent it reflects the default
        /// 0.
        /// </summary>
        public string AppVersionStr 
        {
            get
            {
                return CUtils.VersionUIntToString(AppVersion, 4, true);
            }
        }
        /// <summary>
        /// This is two bytes wide, unlike the two four-byte versions, so its string is formatted
        /// with width 2.
        /// </summary>
        public ushort MinBootVersion { get; private set; }
        public string MinBootVersionStr
        {
            get
            {
                return CUtils.VersionUIntToString(MinBootVersion, 2, true);
            }
        }
        public uint MinAppVersion { get; private set; }
        public string MinAppVersionStr
        {
            get
            {
                return CUtils.VersionUIntToString(MinAppVersion, 4, true);
            }
        }
        public byte[] FirmwareImage { get; private set; }
        public EImageType FirmwareImageType { get; private set; }
        public byte TargetID { get; private set; }

        public CFlasherFile4000(string fileName) : base(fileName, 0x40000, ".bin")
        {

            byte[] buffer = File.ReadAllBytes(fileName);
            CTlv tlvFlasher = new CTlv(buffer, CTlv.ELenWidth.THREE_BYTES);
            // The checksum item is read first, and its value is compared below after the buffer
            // has been altered.
            var listItems = tlvFlasher.CheckGetItems(2, 1, 1, 2, 2, true);

            // The CRC is computed over the whole file with its last two bytes zeroed, so whatever
            // those two bytes hold does not affect the result.
            buffer[buffer.Length - 1] = 0;
            buffer[buffer.Length - 2] = 0;
            if ((ushort)listItems[0] != CUtils.CalculateCrc16(buffer, 0))
            {
                throw new Exception("Checksum mismatch");
            }
            listItems = tlvFlasher.CheckGetItems(0, 1, 1, 1, 100, false);
            Description = (string)listItems[0];
            listItems = tlvFlasher.CheckGetItems(3, 1, 1, 1, 1, false);
            TargetID = listItems[0].Value[0];
            // Tag 4 is optional here: when it is absent the list is empty and AppVersion keeps its
            // default 0. Tags 5 and 6 follow the same pattern.
            listItems = tlvFlasher.CheckGetItems(4, 0, 1, 4, 4, false);
            if (listItems.Count > 0)
            {
                AppVersion = (uint)listItems[0];
            }
            listItems = tlvFlasher.CheckGetItems(5, 0, 1, 4, 4, false);
            if (listItems.Count > 0)
            {
                MinAppVersion = (uint)listItems[0];
            }
            listItems = tlvFlasher.CheckGetItems(6, 0, 1, 2, 2, false);
            if (listItems.Count > 0)
            {
                MinBootVersion = (ushort)listItems[0];
            }
            // If tag 85 is present, the file holds an application image; otherwise tag 102 must
            // supply a key image, with a much smaller allowed length range.
            listItems = tlvFlasher.CheckGetItems(85, 0, 1, 384, 262528, false);
            if (listItems.Count > 0)
            {
                FirmwareImageType = EImageType.APPL;
                // Its result is discarded, so listItems still holds the tag 85 item that
                // FirmwareImage is copied from below.
                tlvFlasher.CheckGetItems(102, 0, 0, 0, 0, false);
            }
            else
            {
                FirmwareImageType = EImageType.KEY;
                listItems = tlvFlasher.CheckGetItems(102, 1, 1, 384, 8448, false);
            }
            // Copies out the bytes of whichever image item the branch above left in listItems.
            FirmwareImage = listItems[0].Value.ToArray();
        }

        /// <summary>
        /// Builds five tab-separated lines, the last without a trailing line break; absent optional
        /// versions show as the formatting of 0.
        /// </summary>
        public override string GetDetailedInfo()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Application version:\t{0}\r\n", AppVersionStr);
            sb.AppendFormat("Min. Application version:\t{0}\r\n", MinAppVersionStr);
            sb.AppendFormat("Min. Bootloader version:\t{0}\r\n", MinBootVersionStr);
            sb.AppendFormat("Firmware image type:\t{0}\r\n", CEnumUtils.GetDescription(FirmwareImageType));
            sb.AppendFormat("Target reader:\t\t{0}", CEnumUtils.GetDescription(typeof(ETargetID), TargetID));
            return sb.ToString();
        }
    }
}
