/*
 * Handles the LC-project-ID permission tag. It prints non-empty data as the project ID and asks
 * for two hex accept bytes: a mode and a permission place from 0x00 to 0x13.
 */
using System.Text;

namespace FlasherBL.VCP
{
    internal class CLblNoCAuth : CVcpTag
    {
        const string toolTip = "Byte 1: Mode (0x00)\r\nByte 2: Permission place (0x00..0x13)\r\nWarning: Existing permission on same place will be overwritten !";

        public CLblNoCAuth(byte tag, string tagName, CByteArray value, bool doAccept)
            : base(tag, tagName, value, doAccept)
        {
            // Both the minimum and maximum accept length are 2.
            this.AcceptTagCmdInfo = new CAcceptTagCmdInfo(2, 2, toolTip, CAcceptTagCmdInfo.EEncoding.Hex);
        }

        protected override void DecodeGetTagData(ref StringBuilder sb, byte[] tagData)
        {
            if (tagData.Length > 0)
            {
                sb.AppendFormat("LC Project ID: {0}\r\n", new CByteArray(tagData));
            }
        }
    }
}
