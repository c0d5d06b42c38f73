/*
 * Wraps the three firmware-download steps as commands, each building one frame in its constructor:
 * start carries the initialization vector, data carries one block, and finalize carries the image
 * type byte.
 */
using FlasherBL.Reader;

namespace FlasherBL.SM4000
{
    class CSwUpdateStart : CCmd4000
    {
        public CSwUpdateStart(CReaderBase reader, byte[] iv) : base(reader)
        {
            Command = new CCmdFrame((byte)ECmd.BLE_FW_DL_START, iv);
        }
    }

    class CSwUpdateData : CCmd4000
    {
        public CSwUpdateData(CReaderBase reader, byte[] data) : base(reader)
        {
            Command = new CCmdFrame((byte)ECmd.BLE_FW_DL_DATA, data);
        }
    }

    class CSwUpdateFinalize : CCmd4000
    {
        public CSwUpdateFinalize(CReaderBase reader, byte type) : base(reader)
        {
            Command = new CCmdFrame((byte)ECmd.BLE_FW_DL_FINALIZE, type);
        }
    }
}
