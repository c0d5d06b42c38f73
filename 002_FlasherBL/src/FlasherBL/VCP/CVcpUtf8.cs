/*
 * UTF-8 text tag: Value and both the plain and get-tag decoders read the bytes as UTF-8.
 * CFlasherFileVCP uses it for descriptions, and CDownloadItem joins it into item descriptions.
 */
using System.Text;

namespace FlasherBL.VCP
{
    public class CVcpUtf8 : CVcpTag
    {
        /// <summary>
        /// Overrides the base hex text, so callers reading Value get the decoded string.
        /// </summary>
        public override string Value
        {
            get
            {
                return Encoding.UTF8.GetString(_value.ToArray());
            }
        }
        public CVcpUtf8(byte tag, string tagName, CByteArray value, bool doAccept) : base(tag, tagName, value, doAccept)
        {
        }

        protected override void DecodeGetTagData(ref StringBuilder sb, byte[] tagData)
        {
            sb.AppendLine("UTF8 data:     " + Encoding.UTF8.GetString(tagData));
        }
        protected override void DecodePlainTagData(ref StringBuilder sb, byte[] tagData)
        {
            sb.AppendLine("UTF8 data:     " + Encoding.UTF8.GetString(tagData));
        }
    }
}
