/*
 * Decodes a firmware download image tag. The plain form shows a key hash, an excerpt of the
 * encrypted data and a MAC at offset 168. The get form reads the full image header into
 * properties. The header layout matches CVcpImageMeta, and the image type and OS product ID are
 * named through that class's enums.
 */
using System.Collections.Generic;
using System.Text;

namespace FlasherBL.VCP
{
    public class CVcpImage : CVcpTag
    {
        public int ImageOffset { get; private set; }

        public int ImageSize { get; private set; }

        public byte DLImageVersion { get; private set; }

        public byte ImageOsPID { get; private set; }

        public uint ImageOsVersion { get; private set; }

        /// <summary>
        /// Has no initializer, so it stays null until DecodeGetTagData has run.
        /// </summary>
        public List<byte> AllowedTargetIDs { get; private set; }

        public CVcpImage(byte tag, string tagName, CByteArray value, bool doAccept)
            : base(tag, tagName, value, doAccept)
        {
        }

        protected override void DecodePlainTagData(ref StringBuilder sb, byte[] tagData)
        {
            CByteArray cbByteArray = new CByteArray(tagData);
            sb.AppendFormat("VCP key hash:   {0}\r\n", cbByteArray.ToString(0, 8));
            sb.AppendFormat("Encrypted data: {0} ...\r\n", cbByteArray.ToString(8, 20));
            // The MAC covers bytes 168–183, so the plain data must be at least 184 bytes long.
            sb.AppendFormat("MAC:            {0}\r\n", cbByteArray.ToString(168, 16));
        }

        protected override void DecodeGetTagData(ref StringBuilder sb, byte[] tagData)
        {
            CByteArray byteArray = new CByteArray(tagData);
            this.ImageOffset = (int)byteArray.GetUInt32(0, true);
            this.ImageSize = (int)byteArray.GetUInt32(4, true);
            // Byte 8 is the image type, byte 9 the OS product ID, and bytes 10–13 the OS version.
            this.DLImageVersion = byteArray[8];
            this.ImageOsPID = byteArray[9];
            this.ImageOsVersion = byteArray.GetUInt32(10, true);
            // Bytes 14–45 form a 32-byte bitmap that BitsToPidList turns into the list of allowed
            // product IDs.
            this.AllowedTargetIDs = CUtils.BitsToPidList(byteArray.GetRange(14, 32));
            string strTargets = string.Empty;
            // Joins the IDs with a space after each one, so a list of 4 and 6 prints as "4 6 " and
            // an empty list prints as nothing.
            this.AllowedTargetIDs.ForEach(x => { strTargets += string.Format("{0} ", x); });
            sb.AppendFormat("Image offset:  {0}\r\n", this.ImageOffset);
            sb.AppendFormat("Image size:    {0}\r\n", this.ImageSize);
            sb.AppendFormat("Image type:    {0}\r\n", CEnumUtils.GetDescription(typeof(CVcpImageMeta.EImageType), this.DLImageVersion));
            sb.AppendFormat("OS product ID: {0}\r\n", CEnumUtils.GetDescription(typeof(CVcpImageMeta.EOsPid), this.ImageOsPID));
            sb.AppendFormat("OS version:    {0}\r\n", CUtils.VersionUIntToString(this.ImageOsVersion, 4, true));
            sb.AppendFormat("Target PIDs:   {0}\r\n", strTargets);
            // The CC product ID is in bytes 46–47 and the CC version in bytes 48–51. Bytes 52–53
            // are skipped.
            sb.AppendFormat("CC product ID: {0}\r\n", byteArray.GetUInt16(46, true));
            sb.AppendFormat("CC version:    {0}\r\n", CUtils.VersionUIntToString(byteArray.GetUInt32(48, true), 4, true));
            // Everything from byte 54 to the end is read as a UTF-8 descriptor, so the data must
            // be at least 54 bytes long.
            sb.AppendFormat("CC descriptor: {0}\r\n", Encoding.UTF8.GetString(byteArray.GetRange(54, byteArray.Length - 54)));
        }
    }
}
