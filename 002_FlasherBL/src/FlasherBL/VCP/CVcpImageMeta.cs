/*
 * Decodes firmware image metadata: offset, size, image type, OS product ID and version, allowed
 * target product IDs, CC product ID and version, and a UTF-8 descriptor. The decoded values are
 * stored in properties. IgnoreProductID is derived from the image type byte. The plain form and
 * the get form share one decoder. The nested enums also supply the display texts that CVcpImage
 * uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace FlasherBL.VCP
{
    public class CVcpImageMeta : CVcpTag
    {
        /// <summary>
        /// The value comes from byte 8 of the tag data. Several values share the same display text,
        /// so the printed image type does not always tell them apart.
        /// </summary>
        public enum EImageType : byte
        {
            [Description("Image: OS only")]
            DLIV0 = 0,
            [Description("Image: OS only")]
            DLIV1 = 1,
            [Description("Image: BEST, PID6 and PID7 only")]
            DLIV2 = 2,
            [Description("Image: CC only")]
            DLIV3 = 3,
            [Description("Image: OS + CC")]
            DLIV4 = 4,
            [Description("Image: OS only ")]
            DLIV5 = 5,
            [Description("Image: OS + CC")]
            DLIV6 = 6,
            [Description("Image: SD")]
            DLIV7 = 7
        };

        /// <summary>
        /// The value comes from byte 9 of the tag data. Only 4, 6 and 7 are defined here.
        /// </summary>
        public enum EOsPid : byte
        {
            [Description("ZENDENIX OS50")]
            OSPID4 = 4,
            [Description("ZENDENIX OS-6101")]
            OSPID6 = 6,
            [Description("ZENDENIX OS-6102")]
            OSPID7 = 7
        };

        public int ImageOffset { get; private set; }

        public int ImageSize { get; private set; }

        public byte DLImageVersion { get; private set; }

        public byte ImageOsPID { get; private set; }

        public uint ImageOsVersion { get; private set; }

        public Boolean IgnoreProductID
        {
            get
            {
                // True only for image types 2 and 3. For example, byte 8 = 0x03 gives true and
                // 0x04 gives false.
                return (DLImageVersion == (byte)EImageType.DLIV2 || DLImageVersion == (byte)EImageType.DLIV3);
            }
        }

        /// <summary>
        /// Starts as an empty list, so it is never null before decoding. Decoding replaces it with
        /// a new list.
        /// </summary>
        public List<byte> AllowedTargetIDs { get; private set; } = new List<byte>();

        public CVcpImageMeta(byte tag, string tagName, CByteArray value, bool doAccept)
            : base(tag, tagName, value, doAccept)
        {
        }

        /// <summary>
        /// Layout: bytes 0–3 offset, 4–7 size, 8 type, 9 OS PID, 10–13 OS version, 14–45 target
        /// bitmap, 46–47 CC PID, 48–51 CC version, 54 onward descriptor.
        /// </summary>
        protected override void DecodePlainTagData(ref StringBuilder sb, byte[] tagData)
        {
            CByteArray byteArray = new CByteArray(tagData);
            this.ImageOffset = (int)byteArray.GetUInt32(0, true);
            this.ImageSize = (int)byteArray.GetUInt32(4, true);
            this.DLImageVersion = byteArray[8];
            this.ImageOsPID = byteArray[9];
            this.ImageOsVersion = byteArray.GetUInt32(10, true);
            this.AllowedTargetIDs = CUtils.BitsToPidList(byteArray.GetRange(14, 32));
            string strTargets = string.Empty;
            // Each ID is followed by a space, so the list 6 7 prints as "6 7 ".
            this.AllowedTargetIDs.ForEach(x => { strTargets += string.Format("{0} ", x); });
            sb.AppendFormat("Image offset:  {0}\r\n", this.ImageOffset);
            sb.AppendFormat("Image size:    {0}\r\n", this.ImageSize);
            sb.AppendFormat("Image type:    {0}\r\n", CEnumUtils.GetDescription(typeof(EImageType), this.DLImageVersion));
            sb.AppendFormat("OS product ID: {0}\r\n", CEnumUtils.GetDescription(typeof(EOsPid), this.ImageOsPID));
            sb.AppendFormat("OS version:    {0}\r\n", CUtils.VersionUIntToString(this.ImageOsVersion, 4, true));
            sb.AppendFormat("Target PIDs:   {0}\r\n", strTargets);
            sb.AppendFormat("CC product ID: {0}\r\n", byteArray.GetUInt16(46, true));
            sb.AppendFormat("CC version:    {0}\r\n", CUtils.VersionUIntToString(byteArray.GetUInt32(48, true), 4, true));
            sb.AppendFormat("CC descriptor: {0}\r\n", Encoding.UTF8.GetString(byteArray.GetRange(54, byteArray.Length - 54)));
        }

        protected override void DecodeGetTagData(ref StringBuilder sb, byte[] tagData)
        {
            // The get form uses the same layout, so both paths fill the same properties.
            DecodePlainTagData(ref sb, tagData);
        }
    }
}
