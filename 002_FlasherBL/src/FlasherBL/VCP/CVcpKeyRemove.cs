/*
 * Decodes key removal tags: get-tag data is shown as a key hash in hex, and accept data as the key
 * index in byte 0. No accept input is defined here, so the base default applies.
 */
using System.Text;

namespace FlasherBL.VCP
{
    internal class CVcpKeyRemove : CVcpTag
    {
        public CVcpKeyRemove(byte tag, string tagName, CByteArray value, bool doAccept) : base(tag, tagName, value, doAccept)
        {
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
