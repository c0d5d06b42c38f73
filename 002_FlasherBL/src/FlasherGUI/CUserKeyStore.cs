using System.ComponentModel;
using FlasherBL;
using FlasherBL.Reader;
using FlasherBL.VCP;

namespace FlasherGUI
{
    /// <summary>
    /// The reader's user key places 0x00..0x87 as read from it, one CKeyInfo each. A bound grid
    /// follows changes.
    /// </summary>
    public class CUserKeyStore : BindingList<CKeyInfo>
    {
        public const byte MaxKeyPlace = 0x87;

        /// <summary>
        /// Reads every key place. A reader that does not answer throws (after its read timeout).
        /// </summary>
        public void ReadUserKeyStore(CReaderBase reader)
        {
            Clear();
            reader.Connect();
            try
            {
                for (int place = 0; place <= MaxKeyPlace; place++)
                {
                    Add(ReadKey(reader, (byte)place));
                }
            }
            finally
            {
                reader.Disconnect();
            }
        }

        /// <summary>
        /// Deletes the key at place and reads the place and the one after it again (a key can take
        /// two places).
        /// </summary>
        public void DeleteKey(CReaderBase reader, byte place)
        {
            reader.Connect();
            try
            {
                new CDeleteUserKey(reader, place).TxRx();
                Reread(reader, place);
            }
            finally
            {
                reader.Disconnect();
            }
        }

        /// <summary>
        /// Stores key at keyInfo's place with its type and usage (KDF), then reads the place and
        /// the one after it again.
        /// </summary>
        public void SetKey(CReaderBase reader, CKeyInfo keyInfo, byte[] key)
        {
            reader.Connect();
            try
            {
                new CSetUserKey(reader, keyInfo.Index, (byte)keyInfo.Type, (byte)keyInfo.Kdf, key).TxRx();
                Reread(reader, keyInfo.Index);
            }
            finally
            {
                reader.Disconnect();
            }
        }

        private void Reread(CReaderBase reader, byte place)
        {
            Update(ReadKey(reader, place));
            if (place < MaxKeyPlace)
            {
                Update(ReadKey(reader, (byte)(place + 1)));
            }
        }

        /// <summary>
        /// Replaces the entry of the same place, or adds one.
        /// </summary>
        private void Update(CKeyInfo keyInfo)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Index == keyInfo.Index)
                {
                    this[i] = keyInfo;
                    return;
                }
            }
            Add(keyInfo);
        }

        /// <summary>
        /// Status 0x80 marks the second place of a key that takes two places.
        /// </summary>
        private static CKeyInfo ReadKey(CReaderBase reader, byte place)
        {
            CGetUserKey cmd = new CGetUserKey(reader, place);
            cmd.TxRx(0x80);
            if (!cmd.IsStatusOk)
            {
                return new CKeyInfo((byte)CKeyInfo.EType.SECOND_PLACE, 0, place);
            }
            if (cmd.Response.Data.Length < 2)
            {
                throw new CFrameException(CFrameException.EType.INVALID_LEN);
            }
            return new CKeyInfo(cmd.Type, cmd.Kdf, place, cmd.Fingerprint);
        }
    }
}
