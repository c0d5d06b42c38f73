/*
 * Decodes mobile-key-set tags. It records the algorithm description from the first data byte and
 * requires three bytes of accept data: mode, K2A index and K2E index.
 */
using System;
using System.Text;

namespace FlasherBL.VCP
{
    public class CLblKeyset : CVcpTag
    {
        const string toolTip = "Byte 1: Mode (0x00)\r\nByte 2: K2A key index (0x00..0x87)\r\nByte 3: K2E key index (0x00..0x87)\r\nWarning: Existing key on same index will be overwritten !";

        /// <summary>
        /// Holds the enum name "UNKNOWN" until decoding replaces it with a description text.
        /// </summary>
        public string Algo { get; private set; } = CKeyInfo.EType.UNKNOWN.ToString();

        public CLblKeyset(byte tag, string tagName, CByteArray value, bool doAccept)
            : base(tag, tagName, value, doAccept)
        {
            // Exactly three accept bytes, entered as hex.
            AcceptTagCmdInfo = new CAcceptTagCmdInfo(3, 3, toolTip, CAcceptTagCmdInfo.EEncoding.Hex);
        }

        protected override void DecodeGetTagData(ref StringBuilder sb, byte[] tagData)
        {
            if (tagData.Length > 0)
            {
                // Algo becomes the description of byte 0 taken from CMobileKeySet.EK2AType, not
                // the enum name. Empty data leaves it unchanged.
                Algo = CEnumUtils.GetDescription(typeof(CMobileKeySet.EK2AType), tagData[0]);
                sb.AppendFormat("Algorithm:     {0}\r\n", Algo);
            }
        }
    }
}
