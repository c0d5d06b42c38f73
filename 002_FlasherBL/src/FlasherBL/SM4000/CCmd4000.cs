/*
 * Holds the command codes shared by the SM4000 command classes. CommandToString prints a code
 * found in ECmd as its enum name and passes any other code to the base class.
 */
using FlasherBL.Reader;

namespace FlasherBL.SM4000
{
    abstract class CCmd4000 : CCmdBase
    {
        protected enum ECmd : byte
        {
            BLE_FW_DL_START = 0x3F,
            BLE_FW_DL_DATA = 0x40,
            BLE_FW_DL_FINALIZE = 0x41,
            VCP_GET_TAG = 0x44,
        }

        protected CCmd4000(CReaderBase reader)
            : base(reader)
        {
        }

        protected override string CommandToString(byte command)
        {
            if (System.Enum.IsDefined(typeof(CCmd4000.ECmd), command))
                return System.Enum.GetName(typeof(CCmd4000.ECmd), command);

            return base.CommandToString(command);
        }
    }
}
