/*
 * Decodes key set tags, showing get-tag data as a key hash and accept data as a key index, and
 * lets the user enter one optional hex byte as accept input for the key index.
 */
using System;
using System.Text;

namespace FlasherBL.VCP
{
    internal class CVcpKeySet : CVcpTag
    {
        /// <summary>
        /// Tooltip for the single accept byte; the index limits it states are not checked in this
        /// class.
        /// </summary>
        const string toolTip =
            "Byte 1: key index (0x00..0x87)\r\n" +
            "Notes:\r\n" +
            "- Only even key indexes are allowed.\r\n" +
            "- If not provided, index is automatically chosen.\r\n" +
            "- Existing key on same index will be overwritten !";

        public CVcpKeySet(byte tag, string tagName, CByteArray value, bool doAccept) : base(tag, tagName, value, doAccept)
        {
            AcceptTagCmdInfo = new CAcceptTagCmdInfo(0, 1, toolTip, CAcceptTagCmdInfo.EEncoding.Hex);
        }

        protected override void DecodeGetTagData(ref System.Text.StringBuilder sb, byte[] tagData)
        {
            sb.AppendLine("Key hash:      " + new CByteArray(tagData));
        }
        protected override void DecodeAcceptTagData(ref System.Text.StringBuilder sb, byte[] tagData)
        {
            sb.AppendLine("Key index:     " + tagData[0]);
        }
    }
}
