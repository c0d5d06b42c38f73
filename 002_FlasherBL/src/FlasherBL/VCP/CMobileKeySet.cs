/*
 * Decodes mobile key set tags, reading a project ID, key access type, two key indexes and two
 * hashes from a get-tag response, and fewer fields from an accept response. Accept input is up to
 * two hex bytes, laid out as the tooltip describes.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace FlasherBL.VCP
{
    public class CMobileKeySet : CVcpTag
    {
        public enum EK2AType : byte
        {
            [Description("read-only")]
            K2ARO,
            [Description("read-write")]
            K2ARW,
            [Description("write-only")]
            K2AWO,
        }

        /// <summary>
        /// Shown to the user when entering accept data; it describes the two optional bytes allowed
        /// by the 0..2 limit set in the constructor.
        /// </summary>
        const string toolTip =
            "Byte 1: K2A key index (0x00..0x87)\r\n" +
            "Byte 2: K2E key index (0x00..0x87)\r\n" +
            "Notes:\r\n" +
            "- If set to 0x0000, places automatically chosen.\r\n" +
            "- If not provided, places are taken from VCP tag or automatically chosen.\r\n" +
            "- Existing key on same index will be overwritten !";

        public byte K2Aindex { get; private set; }
        public byte K2Eindex { get; private set; }
        /// <summary>
        /// Holds the unknown-type text until a get-tag response is decoded.
        /// </summary>
        public string Algo { get; private set; } = CKeyInfo.EType.UNKNOWN.ToString();

        public CMobileKeySet(byte tag, string tagName, CByteArray value, bool doAccept) : base(tag, tagName, value, doAccept)
        {
            AcceptTagCmdInfo = new CAcceptTagCmdInfo(0, 2, toolTip, CAcceptTagCmdInfo.EEncoding.Hex);
        }

        /// <summary>
        /// Layout: bytes 0-3 project ID, 4 K2A type, 5 K2E index, 6 K2A index, 7-10 K2E hash, 11-14
        /// K2A hash; note that the K2A index comes after the K2E index.
        /// </summary>
        protected override void DecodeGetTagData(ref System.Text.StringBuilder sb, byte[] tagData)
        {
            CByteArray d = new CByteArray(tagData);
            // The properties are set before any text is appended, so decoding also updates the
            // object's state.
            Algo = CEnumUtils.GetDescription(typeof(EK2AType), d[4]);
            this.K2Aindex = d[6];
            this.K2Eindex = d[5];

            sb.AppendFormat("LC project ID: {0}\r\n", d.ToString(0, 4, ""));
            sb.AppendFormat("K2A type:      {0}\r\n", Algo);
            sb.AppendFormat("K2A index:     {0}\r\n", K2Aindex);
            sb.AppendFormat("K2E index:     {0}\r\n", K2Eindex);
            sb.AppendFormat("K2E hash:      {0}\r\n", d.ToString(7, 4, ""));
            sb.AppendFormat("K2A hash:      {0}\r\n", d.ToString(11, 4, ""));
        }

        /// <summary>
        /// Accept data is decoded from the same first seven bytes but only printed; the properties
        /// are left unchanged.
        /// </summary>
        protected override void DecodeAcceptTagData(ref System.Text.StringBuilder sb, byte[] tagData)
        {
            CByteArray ba = new CByteArray(tagData);
            sb.AppendFormat("LC project ID: {0}\r\n", ba.ToString(0, 4, ""));
            sb.AppendFormat("K2A type:      {0}\r\n", CEnumUtils.GetDescription(typeof(EK2AType), ba[4]));
            sb.AppendFormat("K2A index:     {0}\r\n", ba[6]);
            sb.AppendFormat("K2E index:     {0}\r\n", ba[5]);
        }
    }
}
