using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using FlasherBL;
using FlasherBL.Reader;
using FlasherBL.VCP;
using FlasherGUI;
using Tests.Reader;
using Xunit;

namespace Tests.KeyStore
{
    /// <summary>
    /// CUserKeyStore on CSerialReader over a pty to the reader stand-in's key store.
    /// </summary>
    public class KeyStoreTests
    {
        [Fact]
        public void SetKey_ReadBack_Delete_ReadBackEmpty()
        {
            // Key bytes are 0x00 to 0x0F, 16 bytes, the size of an AES128 key.
            byte[] key = Enumerable.Range(0, 16).Select(i => (byte)i).ToArray();
            string fingerprint;
            using (SHA256 sha = SHA256.Create())
            {
                // Expected fingerprint: the first 8 bytes of the key's SHA-256, as uppercase hex
                // with the dashes removed (16 characters).
                fingerprint = BitConverter.ToString(sha.ComputeHash(key), 0, 8).Replace("-", "");
            }
            using (CReaderStandIn standIn = new CReaderStandIn())
            {
                CReaderBase reader = standIn.CreateSerialReader();
                CUserKeyStore store = new CUserKeyStore();
                store.SetKey(reader, new CKeyInfo((byte)CKeyInfo.EType.AES128, (byte)CKeyInfo.EKdf.ZENDENIX, 0x05), key);
                // A key of 32 bytes takes its place and the next one
                store.SetKey(reader, new CKeyInfo((byte)CKeyInfo.EType.AES256, 0, 0x10), new byte[32]);

                store.ReadUserKeyStore(reader);
                // Count is expected to be 0x88 (136) after the read, although only two places were
                // written.
                Assert.Equal(0x88, store.Count);
                Assert.Equal(CKeyInfo.EType.AES128, store[0x05].Type);
                Assert.Equal(CKeyInfo.EKdf.ZENDENIX, store[0x05].Kdf);
                Assert.Equal(fingerprint, store[0x05].Fingerprint);
                Assert.Equal(CKeyInfo.EType.SECOND_PLACE, store[0x11].Type);
                // The 16-byte key at 0x05 does not reach into 0x06, unlike the 32-byte key at
                // 0x10.
                Assert.Equal(CKeyInfo.EType.EMPTY, store[0x06].Type);

                store.DeleteKey(reader, 0x05);
                // DeleteKey already updates the local entry; the fresh read below confirms that
                // the reader side also dropped it.
                Assert.Equal(CKeyInfo.EType.EMPTY, store[0x05].Type);
                store.ReadUserKeyStore(reader);
                Assert.Equal(CKeyInfo.EType.EMPTY, store[0x05].Type);
                // A deleted place reports an empty fingerprint, not the old one.
                Assert.Equal("", store[0x05].Fingerprint);
                Assert.Contains("Key place 0x05: removed", standIn.Output);
            }
        }

        [Fact]
        public void ReadFromSilentPort_FailsWithTimeout()
        {
            using (CReaderStandIn standIn = new CReaderStandIn())
            {
                standIn.StopReader();
                CSerialReader reader = standIn.CreateSerialReader();
                Stopwatch watch = Stopwatch.StartNew();
                Assert.Throws<TimeoutException>(() => new CUserKeyStore().ReadUserKeyStore(reader));
                // Bounds how long the timeout may take, so a read that waits far longer than its
                // timeout fails the test.
                Assert.True(watch.ElapsedMilliseconds < 5000);
            }
        }
    }
}
