/*
 * Decodes key-storage tags and records the key algorithm and key derivation found in the data. The
 * constructor picks a starting Algo from the tag ID and sets a two-byte accept layout of mode plus
 * key index. DecodeGetTagData then reads the tag-specific bytes, overwrites Algo and KDF when they
 * hold defined enum values, and appends readable lines to the shared StringBuilder. For the A4K
 * user-key tag, decoding also changes the accept layout to a single byte. So the accept layout
 * that callers read depends on whether decoding has already run.
 */
using System;
using System.Text;
using static FlasherBL.VCP.CKeyInfo;

namespace FlasherBL.VCP
{
    public class CLblKey : CVcpTag
    {
        /// <summary>
        /// Shown for the default two-byte accept data: byte 0 is the mode and byte 1 is the key
        /// index.
        /// </summary>
        const string toolTip = "Byte 1: Mode (0x00)\r\nByte 2: Key index (0x00..0x87)\r\nWarning: Existing key on same index will be overwritten !";

        /// <summary>
        /// Starts as AES256VCP for the three VCP key tags and UNKNOWN for the others. Decoding a
        /// user-key tag can replace it.
        /// </summary>
        public EType Algo { get; private set; }

        public EKdf KDF { get; private set; }

        public bool RemoveKey
        {
            get
            {
                // The constructor never sets EMPTY, so this can only be true after a decoded type
                // byte equals EMPTY.
                return Algo == EType.EMPTY;
            }
        }

        public CLblKey(byte tag, string tagName, CByteArray value, bool doAccept)
            : base(tag, tagName, value, doAccept)
        {
            // Exactly two accept bytes, with a minimum and maximum of 2, entered as hex.
            AcceptTagCmdInfo = new CAcceptTagCmdInfo(2, 2, toolTip, CAcceptTagCmdInfo.EEncoding.Hex);
            // Only the three LBL VCP-key tags have a known algorithm before any data is decoded.
            switch (tag)
            {
                case (byte)ETag.LBL_STORE_VCP_KEY_PLAIN:
                case (byte)ETag.LBL_STORE_VCP_KEY_ZENDENIX:
                case (byte)ETag.LBL_STORE_VCP_KEY_SECURE:
                    Algo = CKeyInfo.EType.AES256VCP;
                    KDF = EKdf.NONE;
                    break;
                // User-key, LC-message-key and A4K tags land here and stay UNKNOWN until
                // DecodeGetTagData reads a type byte.
                default:
                    Algo = EType.UNKNOWN;
                    KDF = EKdf.NONE;
                    break;
            }
        }

        protected override void DecodeGetTagData(ref StringBuilder sb, byte[] tagData)
        {
            // Tags without a case here, such as the VCP-key tags, add nothing and keep the
            // constructor's Algo and KDF.
            switch (this.ID)
            {
                // The whole data block is printed as the project ID. Algo stays UNKNOWN for this
                // tag.
                case (byte)ETag.LBL_STORE_LC_MESSAGE_KEY:
                    sb.AppendFormat("LC Project ID: {0}\r\n", new CByteArray(tagData));
                    break;
                case (byte)ETag.LBL_STORE_USER_KEY:
                    // Byte 0 is the key type and byte 1 is the key usage. An undefined type byte
                    // leaves the earlier Algo in place, but it is still printed through
                    // GetDescription.
                    if (Enum.IsDefined(typeof(EType), tagData[0]))
                    {
                        Algo = (EType)tagData[0];
                    }
                    // KDF is only set when the usage byte is a defined EKdf.
                    if (Enum.IsDefined(typeof(EKdf), tagData[1]))
                    {
                        KDF = (EKdf)tagData[1];
                    }
                    sb.AppendFormat("Key type:      {0}\r\n", CEnumUtils.GetDescription(typeof(EType), tagData[0]));
                    sb.AppendFormat("Key usage:     {0}\r\n", CEnumUtils.GetDescription(typeof(EKdf), tagData[1]));
                    break;
                case (byte)ETag.LBL_STORE_USER_KEY_A4K:
                    // The A4K layout puts the label in bytes 0 and 1, so the tooltip drops the
                    // mode byte, and the accept data is the one key index byte.
                    AcceptTagCmdInfo.ToolTip = "Byte 1: Key index (0x00..0x87)\r\nWarning: Existing key on same index will be overwritten !";
                    // The minimum and maximum both become 1, so the only accept data is the key
                    // index.
                    AcceptTagCmdInfo.MinDataLength = AcceptTagCmdInfo.MaxDataLength = 1;
                    // Bytes 0 and 1 form the label. The type and usage then move to bytes 2 and 3.
                    LabelStr = new CByteArray(tagData, 0, 2).ToString();
                    if (Enum.IsDefined(typeof(EType), tagData[2]))
                    {
                        Algo = (EType)tagData[2];
                    }
                    // Same EKdf check as above, applied to the usage byte at index 3.
                    if (Enum.IsDefined(typeof(EKdf), tagData[3]))
                    {
                        KDF = (EKdf)tagData[3];
                    }
                    sb.AppendFormat("Label:         {0}\r\n", LabelStr);
                    sb.AppendFormat("Key type:      {0}\r\n", CEnumUtils.GetDescription(typeof(EType), tagData[2]));
                    sb.AppendFormat("Key usage:     {0}\r\n", CEnumUtils.GetDescription(typeof(EKdf), tagData[3]));
                    break;
            }
        }
    }
}
