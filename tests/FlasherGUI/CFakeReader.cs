using System;
using System.Collections.Generic;
using System.Linq;
using FlasherBL;
using FlasherBL.Reader;

namespace Tests.FlasherGUI
{
    /// <summary>
    /// A reader in memory that answers command frames: user key places 0x00..0x87 (GET 0x50,
    /// SET 0x51, DELETE 0x52; an AES 256 key takes two places), chip ID 0x11 and SM-6000 FWDL
    /// get info 0xE0. Silent = true answers nothing.
    /// </summary>
    public class CFakeReader : CReaderBase
    {
        private readonly Queue<byte> _rx = new Queue<byte>();
        public readonly Dictionary<byte, byte[]> Keys = new Dictionary<byte, byte[]>();
        public bool Silent { get; set; }
        public bool Connected { get; private set; }
        public int Commands { get; private set; }

        public override int Port { get { return 0; } }
        public override int BytesToRead { get { return _rx.Count; } }
        public override void Connect() { Connected = true; }
        public override void Disconnect() { Connected = false; }
        public override void DiscardInBuffer() { _rx.Clear(); }
        public override void DiscardOutBuffer() { }

        protected override int ReadBytes(byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                buffer[offset + i] = _rx.Dequeue();
            }
            return count;
        }

        protected override void WriteBytes(byte[] buffer, int offset, int count)
        {
            Commands++;
            if (Silent)
            {
                return;
            }
            byte[] frame = buffer.Skip(offset).Take(count).ToArray();
            byte cmd = frame[2];
            byte[] data = frame.Skip(3).Take(frame.Length - 5).ToArray();
            byte status = 0x00;
            byte[] answer = new byte[0];
            switch (cmd)
            {
                case 0x11:
                    answer = new byte[] { 0xC1, 0x1D, 0x00, 0x42 };
                    break;
                case 0xE0:
                    answer = new byte[] { 4, 9, 1, 2, 3, 4, 5, 6, 7, 8, 1, 0, 0, 0, 0, 1 };
                    break;
                case 0x50:
                    if (Keys.TryGetValue(data[0], out byte[] key))
                    {
                        answer = key;
                    }
                    else if (data[0] > 0 && Keys.TryGetValue((byte)(data[0] - 1), out byte[] before) && before[0] == 5)
                    {
                        status = 0x80;
                    }
                    else
                    {
                        answer = new byte[] { 0, 0 };
                    }
                    break;
                case 0x51:
                    // Fingerprint: the first three key bytes.
                    Keys[data[0]] = new[] { data[1], data[2] }.Concat(data.Skip(3).Take(3)).ToArray();
                    break;
                case 0x52:
                    Keys.Remove(data[0]);
                    break;
                default:
                    status = 0x01;
                    break;
            }
            var response = new CByteArray();
            response.Add((ushort)(2 + answer.Length), true);
            response.Add(cmd);
            response.Add(status);
            response.AddRange(answer);
            response.Add(CUtils.CalculateCrc16(response.ToArray(), CCmdFrame.FCS_INIT), true);
            foreach (byte b in response)
            {
                _rx.Enqueue(b);
            }
        }
    }
}
