/*
 * Wraps the VCP_GET_TAG command for 4000-series readers: the constructor sends the tag index as
 * two bytes, and the getters slice the reader's response data.
 */
namespace FlasherBL.SM4000
{
    internal class CVcpGetTag : CCmd4000
    {
        public uint TagIndex
        {
            get
            {
                return CUtils.ArrayToUInt32(Response.Data, 0, 2, true);
            }
        }

        /// <summary>
        /// Response layout: bytes 0-1 echo the tag index, byte 2 holds the tag ID, byte 3 the data
        /// length, and the data starts at byte 4.
        /// </summary>
        public byte Tag
        {
            get
            {
                return Response.Data[2];
            }
        }

        public byte[] TagData
        {
            get
            {
                // The length comes from byte 3; for example, Data[3] = 5 returns bytes 4 through
                // 8.
                return new CByteArray(Response.Data).GetRange(4, Response.Data[3]);
            }
        }

        public CVcpGetTag(Reader.CReaderBase reader, uint tagIndex) : base(reader)
        {
            this.Command = new Reader.CCmdFrame((byte)ECmd.VCP_GET_TAG, CUtils.UIntToArray(tagIndex, 2, true));
        }

        protected override string StatusToString(byte status)
        {
            // Codes 0x80 to 0x82 are specific to this command; all others use the base class text.
            switch (status)
            {
                case 0x80:
                    return "Index error";
                case 0x81:
                    return "Wrong tag";
                case 0x82:
                    return "VCP key not found";
                default:
                    return base.StatusToString(status);
            }
        }

    }
}
