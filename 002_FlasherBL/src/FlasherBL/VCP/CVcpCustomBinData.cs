/*
 * Decodes custom binary data in two forms. The plain form prints a key hash, an excerpt of the
 * encrypted bytes and a MAC at fixed offsets. The get form reads the image offset and size and
 * keeps them in properties.
 */
using System.Text;

namespace FlasherBL.VCP
{
    public class CVcpCustomBinData : CVcpTag
    {
        public int ImageOffset { get; private set; }

        public int ImageSize { get; private set; }

        public CVcpCustomBinData(byte tag, string tagName, CByteArray value, bool doAccept)
            : base(tag, tagName, value, doAccept)
        {
        }

        protected override void DecodePlainTagData(ref StringBuilder sb, byte[] tagData)
        {
            CByteArray cbByteArray = new CByteArray(tagData);
            // Bytes 0–7 hold the hash and 20 bytes from offset 8 are shown as an excerpt. The MAC
            // at 88–103 means the data must be at least 104 bytes long.
            sb.AppendFormat("VCP key hash:   {0}\r\n", cbByteArray.ToString(0, 8));
            sb.AppendFormat("Encrypted data: {0} ...\r\n", cbByteArray.ToString(8, 20));
            sb.AppendFormat("MAC:            {0}\r\n", cbByteArray.ToString(88, 16));
        }

        protected override void DecodeGetTagData(ref StringBuilder sb, byte[] tagData)
        {
            CByteArray byteArray = new CByteArray(tagData);
            // Offset comes from bytes 0–3 and size from bytes 4–7, each read by GetUInt32 and cast
            // to int.
            this.ImageOffset = (int)byteArray.GetUInt32(0, true);
            this.ImageSize = (int)byteArray.GetUInt32(4, true);
            sb.AppendFormat("Image offset:  {0}\r\n", this.ImageOffset);
            sb.AppendFormat("Image size:    {0}\r\n", this.ImageSize);
        }
    }
}
