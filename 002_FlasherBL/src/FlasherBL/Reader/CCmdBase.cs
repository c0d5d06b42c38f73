using System;
using System.ComponentModel;
using System.Linq;

namespace FlasherBL.Reader
{
    /// <summary>
    /// A reader command: sends its Command frame and reads the response frame (see CCmdFrame).
    /// </summary>
    public abstract class CCmdBase
    {
        #region Members
        /// <summary>
        /// Command codes shared by all reader platforms.
        /// </summary>
        public enum EReaderCmd : byte
        {
            APPL_STATE = 0x10,
            GET_CHIP_ID = 0x11,
            VCP_LOAD_PARSE = 0x42,
            VCP_ACCEPT_TAG = 0x43,
            GET_USER_KEY = 0x50,
            SET_USER_KEY = 0x51,
            DELETE_USER_KEY = 0x52,
            GET_LC_PROJECT_ID_PERMISSION = 0x53,
        }

        protected CReaderBase Reader { get; private set; }

        public CCmdFrame Command { get; protected set; }

        /// <summary>
        /// Response data without status; empty until a response was received.
        /// </summary>
        public CCmdFrame Response { get; private set; } = new CCmdFrame(0);

        public byte Status { get; private set; }

        public string StatusName
        {
            get { return StatusToString(Status); }
        }

        public string ResponseName
        {
            get { return CommandToString(Command.Cmd); }
        }

        /// <summary>
        /// True only for status 0x00 of a received response; other good statuses are not OK.
        /// </summary>
        public bool IsStatusOk { get; private set; }
        #endregion

        #region Construction
        protected CCmdBase(CReaderBase reader)
        {
            Reader = reader;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sends the command without waiting for a response.
        /// </summary>
        public void Tx()
        {
            byte[] frame = Command.ToArray();
            Reader.DiscardInBuffer();
            CLogger.Instance.Add(new CLogObject(CLogObject.EType.TX_FRAME, CommandToString(Command.Cmd) + ": " + new CByteArray(frame).ToString(" ")));
            Reader.WriteFrame(frame);
        }

        /// <summary>
        /// Sends the command and reads its response. Status 0x00 and the given statuses are good;
        /// any other status throws. Returns the status.
        /// </summary>
        public byte TxRx(params byte[] goodStatus)
        {
            Tx();
            Rx();
            if (Status != 0x00 && !goodStatus.Contains(Status))
            {
                throw new CFrameException(Status, StatusName, ResponseName);
            }
            return Status;
        }

        private void Rx()
        {
            byte[] head = new byte[2];
            Reader.Read(head, 0, 2, false);
            CByteArray frame = new CByteArray(head);
            int length = frame.GetUInt16(0);
            if (length < 2 || length > CCmdFrame.MAX_LEN)
            {
                CLogger.Instance.Add(new CLogObject(CLogObject.EType.RX_FRAME_BAD, frame.ToString(" ")));
                throw new CFrameException(CFrameException.EType.INVALID_LEN);
            }
            byte[] rest = new byte[length + 2];
            Reader.Read(rest, 0, rest.Length, false);
            frame.AddRange(rest);
            string details = CommandToString(frame[2]) + ": " + frame.ToString(" ");
            if (frame.GetUInt16(length + 2) != CUtils.CalculateCrc16(frame.GetRange(0, length + 2), CCmdFrame.FCS_INIT))
            {
                CLogger.Instance.Add(new CLogObject(CLogObject.EType.RX_FRAME_BAD, details));
                throw new CFrameException(CFrameException.EType.WRONG_FCS);
            }
            CLogger.Instance.Add(new CLogObject(CLogObject.EType.RX_FRAME_GOOD, details));
            Status = frame[3];
            IsStatusOk = (Status == 0x00);
            Response = new CCmdFrame(frame[2], frame.GetRange(4, length - 2));
        }

        protected virtual string StatusToString(byte status)
        {
            return (status == 0x00) ? "Success" : "Error";
        }

        protected virtual string CommandToString(byte command)
        {
            if (Enum.IsDefined(typeof(EReaderCmd), command))
                return Enum.GetName(typeof(EReaderCmd), command);

            return string.Format("0x{0:X2}", command);
        }
        #endregion
    }
}
