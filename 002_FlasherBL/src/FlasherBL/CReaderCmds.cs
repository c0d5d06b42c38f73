using System;

namespace FlasherBL
{
    using Reader;

    /// <summary>
    /// Application state: RESET restarts the reader (an SM-4000 restarts into its bootloader),
    /// IDLE sets it idle, GET_STATE answers once the application runs.
    /// </summary>
    public class CApplState : CCmdBase
    {
        public enum ESubCmd : byte
        {
            RESET = 0x00,
            IDLE = 0x01,
            GET_STATE = 0x02,
        }

        public CApplState(CReaderBase reader, ESubCmd subCmd) : base(reader)
        {
            Command = new CCmdFrame((byte)EReaderCmd.APPL_STATE, (byte)subCmd);
        }
    }

    /// <summary>
    /// Reads the reader's chip ID; the response data is the ID.
    /// </summary>
    public class CGetChipID : CCmdBase
    {
        public byte[] ChipID
        {
            get { return Response.Data; }
        }

        public CGetChipID(CReaderBase reader) : base(reader)
        {
            Command = new CCmdFrame((byte)EReaderCmd.GET_CHIP_ID);
        }
    }

    /// <summary>
    /// Loads one VCP tag (ID, length, value) into the reader. The first host slice starts a new
    /// upload; the response holds the reader's start index of the loaded slice (2 bytes).
    /// </summary>
    public class CVcpLoadParse : CCmdBase
    {
        public enum EType : byte
        {
            FIRST_HOST_SLICE = 0x00,
            NEXT_HOST_SLICE = 0x01,
        }

        public int StartIndex
        {
            get { return (int)CUtils.ArrayToUInt32(Response.Data, 0, 2); }
        }

        public CVcpLoadParse(CReaderBase reader, EType type, byte[] data) : base(reader)
        {
            Command = new CCmdFrame((byte)EReaderCmd.VCP_LOAD_PARSE, ((byte)type + new CByteArray(data)).ToArray());
        }

        protected override string StatusToString(byte status)
        {
            switch (status)
            {
                case 0x84:
                    return "Unknown tag skipped";
                case 0x85:
                    return "MAC check failed";
                case 0x89:
                    return "Unknown tag found";
            }
            return base.StatusToString(status);
        }
    }

    /// <summary>
    /// Accepts the loaded VCP tag at index (2 bytes) with the accept data; the response data is
    /// the tag's accept result.
    /// </summary>
    public class CVcpAcceptTag : CCmdBase
    {
        public byte[] TagData
        {
            get { return Response.Data; }
        }

        public CVcpAcceptTag(CReaderBase reader, uint index, byte[] data) : base(reader)
        {
            Command = new CCmdFrame((byte)EReaderCmd.VCP_ACCEPT_TAG, (new CByteArray(CUtils.UIntToArray(index, 2, true)) + data).ToArray());
        }
    }

    /// <summary>
    /// Reads a user key place: type, KDF, then the key's fingerprint. Status 0x80 marks the
    /// second place of a key that takes two places.
    /// </summary>
    public class CGetUserKey : CCmdBase
    {
        public byte Type
        {
            get { return Response.Data[0]; }
        }

        public byte Kdf
        {
            get { return Response.Data[1]; }
        }

        public byte[] Fingerprint
        {
            get { return new CByteArray(Response.Data).GetRange(2, Response.Data.Length - 2); }
        }

        public CGetUserKey(CReaderBase reader, byte place) : base(reader)
        {
            Command = new CCmdFrame((byte)EReaderCmd.GET_USER_KEY, place);
        }

        protected override string StatusToString(byte status)
        {
            return (status == 0x80) ? "Second key place" : base.StatusToString(status);
        }
    }

    /// <summary>
    /// Stores a user key at a place: data place, type, KDF, key bytes.
    /// </summary>
    public class CSetUserKey : CCmdBase
    {
        public CSetUserKey(CReaderBase reader, byte place, byte type, byte kdf, byte[] key) : base(reader)
        {
            Command = new CCmdFrame((byte)EReaderCmd.SET_USER_KEY, (new CByteArray(new byte[] { place, type, kdf }) + key).ToArray());
        }
    }

    /// <summary>
    /// Deletes the user key at a place.
    /// </summary>
    public class CDeleteUserKey : CCmdBase
    {
        public CDeleteUserKey(CReaderBase reader, byte place) : base(reader)
        {
            Command = new CCmdFrame((byte)EReaderCmd.DELETE_USER_KEY, place);
        }
    }

    /// <summary>
    /// Reads the LC project ID permitted at a permission place; empty data means a free place.
    /// </summary>
    public class CGetLcProjectIdPermission : CCmdBase
    {
        public byte[] LcProjectID
        {
            get { return Response.Data; }
        }

        public CGetLcProjectIdPermission(CReaderBase reader, byte place) : base(reader)
        {
            Command = new CCmdFrame((byte)EReaderCmd.GET_LC_PROJECT_ID_PERMISSION, place);
        }
    }
}
