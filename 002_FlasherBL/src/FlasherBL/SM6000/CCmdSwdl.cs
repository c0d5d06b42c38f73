/*
 * Defines the SM6000 download commands, each building its request frame in its constructor. Where
 * a reply matters, the classes read fields from Response.Data at fixed offsets or from TLV items.
 * Both data commands, CSwdlData and CCddlData, carry a last-block flag that selects the array
 * their TxRx passes to the base call. Several classes turn command-specific status codes into text
 * and fall back to the base class for other codes.
 */
using FlasherBL.Reader;
using System;
using System.Linq;

namespace FlasherBL.SM6000
{
    /// <summary>
    /// Reply layout: byte 0 chip PID, byte 1 downloaded OS PID, bytes 2-5 downloaded version, 6-9
    /// SE version, 10-11 boot version and 12-15 minimum image OS version.
    /// </summary>
    class CSwdlGetInfo : CCmd6000
    {
        public byte ChipPid
        {
            get { return Response.Data[0]; }
        }
        
        public byte DownloadedPid
        {
            get { return Response.Data[1]; }
        }

        public uint DownloadedVersion
        {
            get { return CUtils.ArrayToUInt32(Response.Data, 2, 4); }
        }

        public uint SEVersion
        {
            get { return CUtils.ArrayToUInt32(Response.Data, 6, 4); }
        }

        public UInt16 NRFBootVersion
        {
            get { return (UInt16)CUtils.ArrayToUInt32(Response.Data, 10, 2); }
        }

        public uint MinImgOsVersion
        {
            get { return CUtils.ArrayToUInt32(Response.Data, 12, 4); }
        }

        /// <summary>
        /// The requested OS PID is the only request byte.
        /// </summary>
        public CSwdlGetInfo(CReaderBase reader, byte pid) : base(reader)
        {
            Command = new CCmdFrame((byte)ECmd.FWDL_GET_INFO, pid);
        }
    }

    class CSwdlStart : CCmd6000
    {
        public CSwdlStart(CReaderBase reader) : base(reader)
        {
            Command = new CCmdFrame((byte)ECmd.FWDL_START);
        }
    }

    class CSwdlData : CCmd6000
    {
        bool LastBlock
        {
            get; set;
        }

        public CSwdlData(CReaderBase reader, byte[] data, bool lastBlock = false) : base(reader)
        {
            LastBlock = lastBlock;
            Command = new CCmdFrame((byte)ECmd.FWDL_DATA, data);
        }

        /// <summary>
        /// Gives 0x80 and 0x81 data-command meanings; other codes use the base text.
        /// </summary>
        protected override string StatusToString(byte status)
        {
            switch (status)
            {
                case 0x80:
                    return "Need more data";
                case 0x81:
                    return "OS product change not allowed if VCP key is set";
            }
            return base.StatusToString(status);
        }

        /// <summary>
        /// Passes 0x80, which StatusToString names "Need more data", for every block but the last,
        /// and an empty array for the last block.
        /// </summary>
        public void TxRx()
        {
            if (LastBlock)
            {
                TxRx(new byte[0]);
            }
            else
            {
                TxRx(new byte[] { 0x80 });
            }
        }
    }


    class CSwdlControl : CCmd6000
    {
        public enum EMode : byte
        {
            DOWNLOAD_AND_ACTIVATE = 0x00,
            DOWNLOAD = 0x01,
            ACTIVATE = 0x02,
            GET_STATE = 0x03
        }

        public enum EState : byte
        {
            NO_IMAGE_LOADED = 0x00,
            IMAGE_LOADED_AND_ACTIVE = 0x01,
            IMAGE__LOADED_AND_POSTPONED = 0x02,
            UNKNOWN_STATE = 0xFF,
        }

        /// <summary>
        /// Maps reply byte 0 to EState; a value outside the enum becomes UNKNOWN_STATE rather than
        /// an undefined cast.
        /// </summary>
        public CSwdlControl.EState ImageState
        {
            get
            {
                if (Enum.IsDefined(typeof(CSwdlControl.EState), Response.Data[0]))
                {
                    return (CSwdlControl.EState)Response.Data[0];
                }
                return EState.UNKNOWN_STATE;
            }
        }

        public byte ImageOsPid
        {
            get { return Response.Data[1]; }
        }

        public uint ImageOsVersion
        {
            get { return CUtils.ArrayToUInt32(Response.Data, 2, 4); }
        }

        /// <summary>
        /// Sixteen bytes from reply offset 6, after the state byte, the OS PID and the four-byte
        /// version.
        /// </summary>
        public byte[] CustomData
        {
            get { return new CByteArray(Response.Data).GetRange(6, 16); }
        }

        /// <summary>
        /// The request is the mode byte followed by the optional data, brought to 16 bytes by
        /// Resize. The mode is inserted last so that it lands at position 0, ahead of the data.
        /// </summary>
        public CSwdlControl(CReaderBase reader, CSwdlControl.EMode mode, byte[] data = null) : base(reader)
        {
            CByteArray request = new CByteArray(16);
            if (data != null)
            {
                request.InsertRange(0, data);
            }
            request.Resize(16);
            request.Insert(0, (byte)mode);
            Command = new CCmdFrame((byte)ECmd.FWDL_CONTROL, request.ToArray());
        }
    }

    class CCddlControl : CCmd6000
    {
        public CCddlControl(CReaderBase reader) : base(reader)
        {
            // The control request carries two zero bytes.
            Command = new CCmdFrame((byte)ECmd.CDDL_CONTROL, new  byte[2]);
        }

        protected override string StatusToString(byte status)
        {
            switch (status)
            {
                case 0x80:
                    return "Wrong command order";
            }
            return base.StatusToString(status);
        }
    }


    class CCddlData : CCmd6000
    {
        bool LastBlock
        {
            get; set;
        }

        public CCddlData(CReaderBase reader, byte[] data, bool lastBlock = false) : base(reader)
        {
            // Two-byte length prefix with a zero high byte; a 128-byte block is preceded by 00 80.
            byte[] length = { 0x00, (byte)data.Length };

            LastBlock = lastBlock;
            Command = new CCmdFrame((byte)ECmd.CDDL_DATA, length.Concat(data).ToArray());
        }

        protected override string StatusToString(byte status)
        {
            switch (status)
            {
                case 0x80:
                    return "Need more data";
                case 0x81:
                    return "Wrong command order";
                case 0x82:
                    return "Too much data";
            }
            return base.StatusToString(status);
        }

        /// <summary>
        /// Makes the same choice as CSwdlData: it passes 0x80 ("Need more data") for blocks before
        /// the last and an empty array for the last.
        /// </summary>
        public void TxRx() 
        {
            if (LastBlock)
            { 
                TxRx(new byte[0]); 
            }
            else
            { 
                TxRx(new byte[] { 0x80 });
            }
        }
    }

    class CVcpGetTag : CCmd6000
    {
        /// <summary>
        /// The request is one TLV item: the tag-index tag, length 2, and the index cut to UInt16.
        /// </summary>
        public CVcpGetTag(CReaderBase reader, uint tagIndex) : base(reader)
        {
            CByteArray request = new CByteArray();
            request.Add((byte)CTlv.EESpecialTags.ESET_TAG_TAGINDEX);
            request.Add((byte)sizeof(UInt16));
            request.Add((UInt16)tagIndex, true);
            Command = new CCmdFrame((byte)ECmd.VCP_GET_TAG, request.ToArray());
        }

        protected override string StatusToString(byte status)
        {
            switch (status)
            {
                case 0x80:
                    return "Index error";
                case 0x81:
                    return "Wrong tag";
                case 0x82:
                    return "VCP key not found";
                case 0x83:
                    return "Missing chip ID";
                case 0x84:
                    return "Unknown tag skipped";
                case 0x85:
                    return "Unknown tag found";
            }
            return base.StatusToString(status);
        }

        /// <summary>
        /// Each of these getters parses Response.Data again as TLV with one-byte lengths. The
        /// tag-index item holds the index in bytes 0-1, the tag at byte 2 and the key place at byte
        /// 3.
        /// </summary>
        public uint TagIndex
        {
            get { return new CTlv(Response.Data, CTlv.ELenWidth.ONE_BYTE).FindFirst((byte)CTlv.EESpecialTags.ESET_TAG_TAGINDEX).Value.GetUInt16(0); }
        }

        public byte Tag
        {
            get { return new CTlv(Response.Data, CTlv.ELenWidth.ONE_BYTE).FindFirst((byte)CTlv.EESpecialTags.ESET_TAG_TAGINDEX).Value[2]; }
        }

        public byte KeyPlace
        {
            get { return new CTlv(Response.Data, CTlv.ELenWidth.ONE_BYTE).FindFirst((byte)CTlv.EESpecialTags.ESET_TAG_TAGINDEX).Value[3]; }
        }

        /// <summary>
        /// Returns an empty array rather than failing when the reply has no tag item.
        /// </summary>
        public byte[] TagData
        {
            get 
            {
                CTlv tlv = new CTlv(Response.Data, CTlv.ELenWidth.ONE_BYTE);

                if (tlv.Exists((byte)CTlv.EESpecialTags.ESET_TAG_TAG))
                {  
                    return tlv.FindFirst((byte)CTlv.EESpecialTags.ESET_TAG_TAG).Value.ToArray(); 
                }
                else
                {
                    return new byte[0]; 
                }
            }
        }

        /// <summary>
        /// Returns -1 when the reply has no label item, which is why the type is int rather than
        /// UInt16.
        /// </summary>
        public int Label
        {
            get 
            {
                CTlv tlv = new CTlv(Response.Data, CTlv.ELenWidth.ONE_BYTE);

                if (tlv.Exists((byte)CTlv.EESpecialTags.ESET_TAG_LABEL))
                {
                    return tlv.FindFirst((byte)CTlv.EESpecialTags.ESET_TAG_LABEL).Value.GetUInt16(0);
                }
                else
                {
                    return -1;
                }
            }
        }
    }
}
