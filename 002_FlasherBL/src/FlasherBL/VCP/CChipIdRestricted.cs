/*
 * Adds a "Chip ID" line that shows the raw tag data to the decoded text. All other behaviour comes
 * from CVcpTag.
 */
using System.Text;

namespace FlasherBL.VCP
{
    internal class CChipIdRestricted : CVcpTag
    {
        public CChipIdRestricted(byte tag, string tagName, CByteArray value, bool doAccept)
            : base(tag, tagName, value, doAccept)
        {
        }

        protected override void DecodeGetTagData(ref StringBuilder sb, byte[] tagData)
        {
            // Empty tag data adds no line at all.
            if (tagData.Length > 0)
            {
                sb.AppendFormat("Chip ID:       {0}\r\n", new CByteArray(tagData));
            }
        }
    }
}
