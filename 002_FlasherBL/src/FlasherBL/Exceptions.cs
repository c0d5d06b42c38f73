/*
 * Two exception types built on CFlasherException. CFrameException records which of three kinds of
 * frame error occurred and, for status errors, the status byte, with the command written into the
 * message. CDownloadException only turns a cancellation kind into its message.
 */
using System;

namespace FlasherBL
{
    //Exception for invalid frames
    public class CFrameException : CFlasherException
    {
        //EType of exception
        public enum EType
        {
            WRONG_FCS = 0,
            INVALID_LEN,
            STATUS_ERR,
        }

        private EType _type;
        /// <summary>
        /// Set only by the status constructors; an exception built from an EType alone keeps 0.
        /// </summary>
        private byte _status;

        public EType Type
        {
            get { return _type; }
        }

        public Byte Status
        {
            get { return _status; }
        }

        //constructor
        public CFrameException(EType type) : base(ToMessage(type))
        {
            _type = type;
        }

        /// <summary>
        /// Every status constructor sets the type to STATUS_ERR. This one writes the command as a
        /// hex byte, so status 0x05 for command 0x31 gives "Status error 0x05 in 0x31 response".
        /// </summary>
        public CFrameException(Byte status, Byte cmd) : base(String.Format("Status error 0x{0:X2} in 0x{1:X2} response", status, cmd))
        {
            _type = EType.STATUS_ERR;
            _status = status;
        }
        
        public CFrameException(Byte status, String cmd) : base(String.Format("Status error 0x{0:X2} in {1} response", status, cmd))
        {
            _type = EType.STATUS_ERR;
            _status = status;
        }

        /// <summary>
        /// The message places cmd before strStatus, although strStatus is the second parameter.
        /// </summary>
        public CFrameException(Byte status, String strStatus, String cmd) : base(String.Format("Status error 0x{0:X2} in {1} response: {2}", status, cmd, strStatus))
        {
            _type = EType.STATUS_ERR;
            _status = status;
        }

        //convert exception type to message text
        private static String ToMessage(EType type)
        {
            switch (type)
            {
                case EType.WRONG_FCS:
                    return "Checksum error on received frame";
                case EType.INVALID_LEN:
                    return "Received frame has invalid length";
                case EType.STATUS_ERR:
                    return "STATUS response in received frame due to invalid command";
                default:
                    // Reached only for values cast from numbers outside the enum.
                    return String.Empty;
            }
        }
    }

    //Exception for any errors during download
    public class CDownloadException : CFlasherException
    {
        //EType of exception
        public enum EType
        {
            VCP_DL_CANCELED = 0,
            FWDL_CANCELED,
        }

        /// <summary>
        /// The kind is not stored, so callers can tell the cases apart only by the message text.
        /// </summary>
        public CDownloadException(EType type) : base(ToMessage(type))
        {
        }

        //convert exception type to message text
        private static String ToMessage(EType type)
        {
            switch (type)
            {
                case EType.VCP_DL_CANCELED:
                    return "VCP download cancelled";
                case EType.FWDL_CANCELED:
                    return "Firmware download cancelled";
                default:
                    // Values cast from numbers outside the enum get this generic text.
                    return "Download cancelled";
            }
        }
    }
}
