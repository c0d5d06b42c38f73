/*
 * Loads an SM6000 image file as a sequence of TLV items with three-byte lengths and verifies its
 * CRC-16 checksum. It then copies the items into the properties the flasher checks before a
 * download. Each item is fetched by tag through CheckGetItems with count and length bounds. Items
 * with a minimum count of 1 are read directly, and optional ones keep their defaults when absent.
 * GetDetailedInfo turns the loaded values into a tab-aligned summary.
 */
using System;
using System.IO;
using FlasherBL.Reader;
using System.ComponentModel;
using System.Collections.Generic;

namespace FlasherBL.SM6000
{
    public class CFlasherFile6000 : CFlasherFile
    {
        #region Members

        private CTlv _tlvItems;

        public byte ImageOsPID
        {
            get; private set;
        }

        public uint ImageOsVersion
        {
            get; private set;
        }

        public List<byte> AllowedTargetIDs
        {
            get; private set;
        }


        public List<CByteArray> AllowedTargetSNs
        {
            get; private set;
        }

        public byte[] FirmwareImage
        {
            get; private set;
        }

        public byte DLImageVersion
        {
            get; private set;
        }

        /// <summary>
        /// True for the two "CC only" image types, DLIV2 and DLIV3. Such images skip the OS version
        /// and PID checks in the flasher, and GetDetailedInfo leaves out those lines.
        /// </summary>
        public bool IgnoreProductID
        {
            get
            {
                return DLImageVersion == (byte)EImageType.DLIV2 || DLImageVersion == (byte)EImageType.DLIV3;
            }
        }

        public uint MinTargetOsVersion
        {
            get; private set;
        }

        public enum EHwPid : byte
        {
            [Description("Factory")]
            HWPID0 = 0x00,
            [Description("SC-5100")]
            HWPID1 = 0x01,
            [Description("SM-6300")]
            HWPID4 = 0x04,
            [Description("SM-6310")]
            HWPID5 = 0x05,
            [Description("SC-6101")]
            HWPID6 = 0x06,
            [Description("SC-6102")]
            HWPID7 = 0x07,
            [Description("SC-6103")]
            HWPID8 = 0x08,
            [Description("SC-6410")]
            HWPID10 = 0x0A,
        }

        public enum EImageType : byte
        {
            [Description("OS (DLIV0)")]
            DLIV0 = 0x00,
            [Description("OS")]
            DLIV1 = 0x01,
            [Description("CC only")]
            DLIV2 = 0x02,
            [Description("CC only")]
            DLIV3 = 0x03,
            [Description("OS + CC")]
            DLIV4 = 0x04,
            [Description("OS")]
            DLIV5 = 0x05,
            [Description("OS + CC")]
            DLIV6 = 0x06,
            [Description("SD")]
            DLIV7 = 0x07,
        }

        public enum EOsPid : byte
        {
            [Description("Factory OS")]
            OSPID0 = 0x00,
            [Description("OS-5100")]
            OSPID1 = 0x01,
            [Description("OS50")]
            OSPID4 = 0x04,
            [Description("OS-6101")]
            OSPID6 = 0x06,
            [Description("OS-6102")]
            OSPID7 = 0x07,
            [Description("OS52")]
            OSPID9 = 0x09,
            [Description("OS60")]
            OSPID10 = 0x0A,
        }
        #endregion

        #region Construction
        public CFlasherFile6000(string fileName) : base(fileName, 0x85000, ".bin")
        {
            byte[] fileData = File.ReadAllBytes(fileName);

            _tlvItems = new CTlv(fileData, CTlv.ELenWidth.THREE_BYTES);
            // The arguments give tag, minimum and maximum item count, and minimum and maximum
            // value length; here that is exactly one 2-byte checksum item.
            List<CTlvItem> tlvItems = _tlvItems.CheckGetItems(0x02, 1, 1, 2, 2, true); // Checksum
            // The CRC-16 is computed over the whole file with its final two bytes set to zero, and
            // must equal the checksum item's value.
            fileData[fileData.Length - 1] = 0x00; 
            fileData[fileData.Length - 2] = 0x00; 
            if ((UInt16)tlvItems[0] != CUtils.CalculateCrc16(fileData, 0))
            {
                throw new Exception("Checksum mismatch");
            }

            // Required description of 1 to 100 bytes, converted to a string.
            tlvItems = _tlvItems.CheckGetItems(0x00, 1, 1, 1, 100, false); // Description
            Description = (string)tlvItems[0];

            // Optional; when it is missing, ImageOsPID stays 0.
            tlvItems = _tlvItems.CheckGetItems(0x10, 0, 1, 1, 1, false); // OS PID
            if (tlvItems.Count > 0)
            {
                ImageOsPID = tlvItems[0].Value[0];
            }

            AllowedTargetIDs = new List<byte>();
            // One to 256 allowed hardware PIDs, one byte each.
            tlvItems = _tlvItems.CheckGetItems(0x11, 1, 256, 1, 1, false); // Allowed target HW_PIDs
            foreach (CTlvItem tlvItem in tlvItems)
            {
                AllowedTargetIDs.Add(tlvItem.Value[0]);
            }

            // Optional four-byte OS version; when it is missing, the value stays 0.
            tlvItems = _tlvItems.CheckGetItems(0x12, 0, 1, 4, 4, false); // OS version
            if (tlvItems.Count > 0)
            {
                ImageOsVersion = (uint)tlvItems[0];
            }

            AllowedTargetSNs = new List<CByteArray>();
            // Up to 16 serial numbers of 8 bytes each; with none, the flasher skips the serial
            // check.
            tlvItems = _tlvItems.CheckGetItems(0x13, 0, 16, 8, 8, false); // Target Device SNs
            foreach (CTlvItem tlvItem in tlvItems)
            {
                AllowedTargetSNs.Add(tlvItem.Value);
            }

            // Required; this value decides IgnoreProductID.
            tlvItems = _tlvItems.CheckGetItems(0x14, 1, 1, 1, 1, false); // DLImageVersion
            DLImageVersion = tlvItems[0].Value[0];

            // The image item must be between 384 and 524800 bytes long.
            tlvItems = _tlvItems.CheckGetItems(0x15, 1, 1, 384, 524800, false); // Firmware Image
            FirmwareImage = tlvItems[0].Value.ToArray();

            // Zero means no minimum: the flasher's comparison cannot fail, and GetDetailedInfo
            // leaves out the line.
            MinTargetOsVersion = 0;
            tlvItems = _tlvItems.CheckGetItems(0x17, 0, 1, 4, 4, false); // Min. target OS version
            if (tlvItems.Count > 0)
            {
                MinTargetOsVersion = (uint)tlvItems[0];
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Builds CRLF-terminated lines. Hardware IDs and serials are joined with ", ", so two
        /// allowed IDs show as "A, B". The serial and minimum-OS lines appear only when there is a
        /// value to show.
        /// </summary>
        public override string GetDetailedInfo()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string osVersion = CUtils.VersionUIntToString(ImageOsVersion);
            string allowedTargetIDs = string.Empty;
            string allowedSNs = string.Empty;
            string minTargetOsVersion = string.Empty;

            for (int i = 0; i < AllowedTargetIDs.Count; i++)
            {
                allowedTargetIDs += string.Format("{0}", CEnumUtils.GetDescription(typeof(EHwPid), AllowedTargetIDs[i]));
                if (i < AllowedTargetIDs.Count-1)
                {
                    allowedTargetIDs += ", ";
                }
            }

            for (int i = 0; i < AllowedTargetSNs.Count; i++)
            {
                allowedSNs += AllowedTargetSNs[i].ToString();
                if (i < AllowedTargetSNs.Count - 1)
                {
                    allowedSNs += ", ";
                }
            }

            if (MinTargetOsVersion != 0)
            {
                minTargetOsVersion = CUtils.VersionUIntToString(MinTargetOsVersion);
            }

            sb.AppendFormat("Image type:\t\t{0}\r\n", CEnumUtils.GetDescription(typeof(EImageType), DLImageVersion));
            if (!IgnoreProductID)
            {
                sb.AppendFormat("ZENDENIX OS version:\t\t{0}\r\n", osVersion);
                sb.AppendFormat("OS Product ID:\t\t{0}\r\n", CEnumUtils.GetDescription(typeof(EOsPid), ImageOsPID));
            }
            sb.AppendFormat("Allowed target HW:\t{0}\r\n", allowedTargetIDs);
            if (allowedSNs.Length > 0)
            {
                sb.AppendFormat("Allowed target SN:\t{0}\r\n", allowedSNs);
            }
            if (minTargetOsVersion.Length > 0)
            {
                sb.AppendFormat("Min. target OS version:\t{0}\r\n", minTargetOsVersion);
            }

            return sb.ToString();
        }
        #endregion
    }
}
