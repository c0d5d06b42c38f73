/*
 * Base class for the typed VCP tags: it keeps the tag ID, name and raw value, and turns raw data
 * into display text through three virtual decoders. One decoder handles the tag itself, one a
 * get-tag response and one an accept-tag response. The constructor decodes the plain data at once,
 * and the Update overloads store reader responses from the 4000 and 6000 get-tag commands and from
 * the accept command, rebuilding the matching text. Decoding errors are caught and replaced by a
 * note, and one trailing line break is trimmed from each text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace FlasherBL.VCP
{
    public class CVcpTag
    {
        protected CByteArray _value = new CByteArray();

        /// <summary>
        /// Describes the optional data a user may enter for the accept command: length limits,
        /// encoding and a tooltip. Data starts empty.
        /// </summary>
        public class CAcceptTagCmdInfo
        {
            public enum EEncoding { Hex, UTF8 }
            public bool Required { get; set; }
            public int MinDataLength { get; set; }
            public int MaxDataLength { get; set; }
            public byte[] Data { get; set; }
            public EEncoding Encoding { get; private set; }
            public string ToolTip { get; set; }

            /// <summary>
            /// The default means no accept data, with both length limits at 0.
            /// </summary>
            public CAcceptTagCmdInfo()
            {
                this.MinDataLength = 0;
                this.MaxDataLength = 0;
                this.ToolTip = "No accept data required";
                this.Encoding = EEncoding.Hex;
                this.Data = new byte[0];
            }
            public CAcceptTagCmdInfo(int minDataLength, int maxDataLength, string toolTip, EEncoding encoding)
            {
                this.MinDataLength = minDataLength;
                this.MaxDataLength = maxDataLength;
                this.ToolTip = toolTip;
                this.Encoding = encoding;
                this.Data = new byte[0];
            }
        }

        public byte ID { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// Position used by CFlasherFileVCP to pair images with the metadata and text tags that
        /// come before them.
        /// </summary>
        public int Index { get; set; }
        public virtual string Value
        {
            get
            {
                return _value.ToString();
            }
        }
        public string LabelStr { get; set; }
        /// <summary>
        /// -1 means no label; the Update overload for 6000-series responses sets it.
        /// </summary>
        public int Label
        {
            get; set;
        }

        public bool IsGetTagStatusOK { get; internal set; }
        public CByteArray GetTagData { get; private set; }

        public bool AcceptRequired { get; set; }
        public CAcceptTagCmdInfo AcceptTagCmdInfo { get; set; }
        public bool IsAcceptTagStatusOK { get; internal set; }

        public string PlainTagInfo { get; set; } = String.Empty;
        public string GetTagRspInfo { get; set; } = String.Empty;
        public string AcceptTagRspInfo { get; set; } = String.Empty;

        public CVcpTag(byte tag, string tagName, CByteArray value, bool acceptRequired)
        {
            ID = tag;
            Name = tagName;
            _value = value;
            AcceptRequired = acceptRequired;
            LabelStr = "None";
            Label = -1;
            AcceptTagCmdInfo = new CAcceptTagCmdInfo();
            StringBuilder sb = new StringBuilder();
            try
            {
                // This virtual call runs the derived class's override before that class's
                // constructor body, so overrides can rely only on field initializers, not on
                // values set in the derived constructor.
                DecodePlainTagData(ref sb, value.ToArray());
            }
            catch
            {
                sb.AppendLine("Unable to decode plain tag data");
            }
            // Removes only a single trailing CRLF, so the text ends without a line break.
            PlainTagInfo = Regex.Replace(sb.ToString(), @"\r\n$", "");
        }

        /// <summary>
        /// Frames the tag as its ID, one length byte and the value, using the same one-byte length
        /// width as when the VCP file is parsed.
        /// </summary>
        public byte[] GetLoadParseData()
        {
            CByteArray loadRequest = new CByteArray();
            loadRequest.Add(ID);
            loadRequest.Add((byte)_value.Length);
            loadRequest.AddRange(_value);
            return loadRequest.ToArray();
        }


        /// <summary>
        /// Stores get-tag results from a 4000-series reader: status, raw data and decoded text.
        /// Decoding is skipped when no data came back.
        /// </summary>
        internal void Update(SM4000.CVcpGetTag asw)
        {
            this.IsGetTagStatusOK = asw.IsStatusOk;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Status:        0x{0:X2} ({1})\r\n", asw.Status, asw.StatusName);
            this.GetTagData = new CByteArray(asw.TagData);
            if (asw.TagData.Length > 0)
            {
                try
                {
                    DecodeGetTagData(ref sb, asw.TagData);
                }
                catch
                {
                    sb.AppendLine("Unable to decode all tag data");
                }
            }
            GetTagRspInfo = Regex.Replace(sb.ToString(), @"\r\n$", "");
        }
        /// <summary>
        /// Same as the 4000-series overload, but also reports the key place and records the label.
        /// </summary>
        internal void Update(SM6000.CVcpGetTag asw)
        {
            this.IsGetTagStatusOK = asw.IsStatusOk;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Status:        0x{0:X2} ({1})\r\n", asw.Status, asw.StatusName);
            sb.AppendFormat("VCP key index: {0}\r\n", asw.KeyPlace);
            this.Label = asw.Label;
            // A negative label means none was returned, and LabelStr then shows none.
            if (asw.Label >= 0)
            {
                LabelStr = String.Format("0x{0:X4}", asw.Label);
                sb.AppendFormat("Label:         {0}\r\n", LabelStr);
            }
            else
            {
                LabelStr = "None";
            }

            this.GetTagData = new CByteArray(asw.TagData);
            if (asw.TagData.Length > 0)
            {
                try
                {
                    DecodeGetTagData(ref sb, asw.TagData);
                }
                catch
                {
                    sb.AppendLine("Unable to decode all tag data");
                }
            }
            GetTagRspInfo = Regex.Replace(sb.ToString(), @"\r\n$", "");
        }
        /// <summary>
        /// Accept results set only the accept status and text; the returned data is decoded but not
        /// stored.
        /// </summary>
        internal void Update(CVcpAcceptTag asw)
        {
            this.IsAcceptTagStatusOK = asw.IsStatusOk;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Status:        0x{0:X2} ({1})\r\n", asw.Status, asw.StatusName);
            if (asw.TagData.Length > 0)
            {
                try
                {
                    DecodeAcceptTagData(ref sb, asw.TagData);
                }
                catch
                {
                    sb.AppendLine("Unable to decode all tag data");
                }
            }
            AcceptTagRspInfo = Regex.Replace(sb.ToString(), @"\r\n$", "");
        }

        /// <summary>
        /// The default decoders print the bytes as hex; only the accept variant adds a line break,
        /// which the trimming in the callers then removes.
        /// </summary>
        protected virtual void DecodePlainTagData(ref StringBuilder sb, byte[] tagData)
        {
            sb.AppendFormat("Hex data:      {0}", new CByteArray(tagData));
        }
        protected virtual void DecodeGetTagData(ref StringBuilder sb, byte[] tagData)
        {
            sb.AppendFormat("Hex data:      {0}", new CByteArray(tagData));
        }
        protected virtual void DecodeAcceptTagData(ref StringBuilder sb, byte[] tagData)
        {
            sb.AppendFormat("Hex data:      {0}\r\n", new CByteArray(tagData));
        }
    }
}
