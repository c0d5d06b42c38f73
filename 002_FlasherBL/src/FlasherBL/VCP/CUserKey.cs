/*
 * Decodes user key tags: byte 0 is the key index, byte 1 the key type and byte 2 the key usage,
 * with type and usage each shown by its CKeyInfo enum description.
 */
using System.Text;

namespace FlasherBL.VCP
{
    internal class CUserKey : CVcpTag
    {

        public CUserKey(byte tag, string tagName, CByteArray value, bool doAccept) : base(tag, tagName, value, doAccept)
        {
        }
        protected override void DecodeGetTagData(ref System.Text.StringBuilder sb, byte[] tagData)
        {
            sb.AppendFormat("Key index:     {0}\r\n", tagData[0]);
            sb.AppendFormat("Key type:      {0}\r\n", CEnumUtils.GetDescription(typeof(CKeyInfo.EType), tagData[1]));
            sb.AppendFormat("Key usage:     {0}\r\n", CEnumUtils.GetDescription(typeof(CKeyInfo.EKdf), tagData[2]));
        }

        /// <summary>
        /// Accept responses share the get-tag layout.
        /// </summary>
        protected override void DecodeAcceptTagData(ref System.Text.StringBuilder sb, byte[] tagData)
        {
            DecodeGetTagData(ref sb, tagData);
        }
    }
}
