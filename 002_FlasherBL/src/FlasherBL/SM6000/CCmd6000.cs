/*
 * Lists the command codes used by the SM6000 command classes. CommandToString prints a listed code
 * as its ECmd name and passes any other code to the base class.
 */
using FlasherBL.Reader;

namespace FlasherBL.SM6000
{
    abstract class CCmd6000 : CCmdBase
    {
        protected enum ECmd : byte
        {
            FWDL_GET_INFO = 0xE0,
            FWDL_START = 0xE1,
            FWDL_DATA = 0xE2,
            FWDL_CONTROL = 0xE4,
            VCP_GET_TAG = 0x58,
            CDDL_CONTROL = 0x77,
            CDDL_DATA = 0x78,
        }

        protected CCmd6000(CReaderBase reader)
            : base(reader)
        {
        }

        protected override string CommandToString(byte command)
        {
            if (System.Enum.IsDefined(typeof(CCmd6000.ECmd), command))
                return System.Enum.GetName(typeof(CCmd6000.ECmd), command);

            return base.CommandToString(command);
        }
    }
}
