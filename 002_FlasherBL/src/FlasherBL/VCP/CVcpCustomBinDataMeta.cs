/*
 * Reads the image offset from bytes 0–3 and the size from bytes 4–7 of custom-binary metadata,
 * stores them, and prints both. The plain form and the get form decode the same way.
 */
using System.Text;

namespace FlasherBL.VCP
{
    public class CVcpCustomBinDataMeta : CVcpTag
    {
        public int ImageOffset { get; private set; }

        public int ImageSize { get; private set; }

        public CVcpCustomBinDataMeta(byte tag, string tagName, CByteArray value, bool doAccept)
            : base(tag, tagName, value, doAccept)
        {
        }

        protected override void DecodePlainTagData(ref StringBuilder sb, byte[] tagData)
        {
            CByteArray byteArray = new CByteArray(tagData);
            this.ImageOffset = (int)byteArray.GetUInt32(0, true);
            this.ImageSize = (int)byteArray.GetUInt32(4, true);
            sb.AppendFormat("Image offset:  {0}\r\n", this.ImageOffset);
            sb.AppendFormat("Image size:    {0}\r\n", this.ImageSize);
        }

        protected override void DecodeGetTagData(ref StringBuilder sb, byte[] tagData)
        {
            // Both decode paths share one layout, so any change to the plain decoder also changes
            // this one.
            DecodePlainTagData(ref sb, tagData);
        }
    }
}
