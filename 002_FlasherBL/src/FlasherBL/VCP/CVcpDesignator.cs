/*
 * Decodes the VCP designator tag, which holds three ASCII designator bytes, a version byte and a
 * platform byte, and records the platform when it is a known value.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace FlasherBL.VCP
{
    internal class CVcpDesignator : CVcpTag
    {
        public enum EPlatform : byte
        {
            [Description("All platforms")]
            ALL = 0,
            [Description("ZENDENIX 4000 series ")]
            A4K = 1,
            [Description("ZENDENIX 6000 series")]
            A6K = 2,
            [Description("Unknown")]
            UNKNOWN = 0xFF,
        }

        /// <summary>
        /// C# runs this initializer before the base constructor, so the platform found by
        /// DecodePlainTagData during base construction is kept.
        /// </summary>
        public EPlatform Platform { get; private set; } = EPlatform.UNKNOWN;
        public CVcpDesignator(byte tag, string tagName, CByteArray value, bool doAccept) : base(tag, tagName, value, doAccept)
        {
        }

        protected override void DecodePlainTagData(ref StringBuilder sb, byte[] tagData)
        {
            DecodeTagData(ref sb, tagData);
        }

        protected override void DecodeGetTagData(ref StringBuilder sb, byte[] tagData)
        {
            DecodeTagData(ref sb, tagData);
        }

        internal void DecodeTagData(ref StringBuilder sb, byte[] tagData)
        {
            // An undefined platform byte leaves the previous value in place, which is UNKNOWN
            // unless an earlier decode set one.
            if (Enum.IsDefined(typeof(EPlatform), tagData[4]))
            {
                Platform = (EPlatform)tagData[4];
            }
            sb.AppendLine("Designator:    " + Encoding.ASCII.GetString(tagData, 0, 3));
            sb.AppendLine("Version:       " + tagData[3]);
            sb.AppendLine("Platform:      " + CEnumUtils.GetDescription(Platform));
        }
    }
}
