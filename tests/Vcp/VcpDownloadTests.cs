/*
 * Runs VCP downloads end to end. VCP files are built with the CTestFiles helpers and go through a
 * CFlasherVCP whose query delegates answer like FormMain's dialogs. The accept-tag delegate
 * chooses the dialog result and also performs the accept through the callback it receives. So the
 * Asked string shows, in order, which tags the flasher walked through. Each run sets
 * CSettingsBL.Instance.VcpFlasherType and puts back Simple in a finally block. Belonging to the
 * "FlasherGUI" xUnit collection keeps these tests from running in parallel with the GUI tests that
 * also use that setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using FlasherBL;
using FlasherBL.Reader;
using FlasherBL.VCP;
using Tests.Reader;
using Xunit;
using static Tests.Files.CTestFiles;

namespace Tests.VcpPackages
{
    /// <summary>
    /// VCP downloads through CFlasherFactory and CSerialReader over a pty to the reader stand-in,
    /// the queries answered the way FormMain's dialogs answer them. In the GUI tests' collection:
    /// both switch CSettingsBL's VCP download kind.
    /// </summary>
    [Collection("FlasherGUI")]
    public class VcpDownloadTests
    {
        /// <summary>
        /// Chip ID bytes 0x41 to 0x50.
        /// </summary>
        private static readonly byte[] ChipId = Enumerable.Range(0x41, 16).Select(i => (byte)i).ToArray();

        /// <summary>
        /// Runs the download like FormMain. An accept query is answered like its dialog: it reads
        /// the chosen key or permission place, sets the accept data given for the tag's ID (none:
        /// empty; null: Cancel), accepts the tag and returns OK if the reader accepted it, else
        /// Ignore (Skip); the first query for tag backAt returns Retry (Previous). The image query
        /// chooses image. Returns the result, the message and what was asked.
        /// </summary>
        private static (CFlasher.EResult Result, string Message, string Asked) Download(CReaderStandIn standIn, byte[] vcp,
            Dictionary<byte, byte[]> answers = null, CSettingsBL.EVcpFlasherType kind = CSettingsBL.EVcpFlasherType.Simple,
            int image = 0, int backAt = -1)
        {
            string file = Path.Combine(Path.GetDirectoryName(standIn.HostPort), "test.vcp");
            File.WriteAllBytes(file, vcp);
            // The cast expects the factory to return a CFlasherVCP for a .vcp file; any other
            // flasher throws here.
            CFlasherVCP flasher = (CFlasherVCP)CFlasherFactory.Instance.GetFlasher(file);
            ManualResetEventSlim done = new ManualResetEventSlim();
            (CFlasher.EResult, string, string) result = (CFlasher.EResult.Error, null, "");
            flasher.TaskCompletedEvent += (r, m) => { result.Item1 = r; result.Item2 = m; done.Set(); };
            // Plain queries are always answered OK; only their caption is recorded.
            flasher.UserQueryEvent += (m, caption, b, i) => { result.Item3 += caption + ";"; return DialogResult.OK; };
            // Records the offered count, e.g. "2 images;", and picks the image index asked for.
            flasher.ImageQueryEvent = (List<CDownloadItem> list, ref int index) => { result.Item3 += list.Count + " images;"; index = image; return DialogResult.OK; };
            flasher.AcceptTagQueryEvent = (type, tag, accept, keyInfo, permission) =>
            {
                byte[] data = null;
                // A tag ID missing from answers makes TryGetValue false, so cancel stays false and
                // data stays null, which becomes an empty array below. Only an ID mapped to null
                // cancels.
                bool cancel = answers != null && answers.TryGetValue(tag.ID, out data) && data == null;
                data = data ?? new byte[0];
                // The last answer byte is the place number. For answer {4} on a key place this
                // reads place 4's type before storing, e.g. "Empty". For a permission place it
                // reads the LC project ID, shown as dashed hex.
                string place = (type == CFlasherVCP.EAcceptTagType.KeyPlace && data.Length > 0) ? " " + keyInfo(data.Last()).TypeString
                    : (type == CFlasherVCP.EAcceptTagType.LcProjectIdPermissionPlace) ? " " + BitConverter.ToString(permission(data.Last()).LcProjectId) : "";
                // Records e.g. "KeyPlace 8 Empty;".
                result.Item3 += string.Format("{0} {1}{2};", type, tag.ID, place);
                if (cancel || tag.ID == backAt)
                {
                    // Clearing backAt makes only the first query for that tag return Retry; the
                    // repeat query is accepted normally.
                    backAt = -1;
                    return cancel ? DialogResult.Cancel : DialogResult.Retry;
                }
                // The answer data must be in the tag's accept command before accept sends it.
                tag.AcceptTagCmdInfo.Data = data;
                accept(tag);
                return tag.IsAcceptTagStatusOK ? DialogResult.OK : DialogResult.Ignore;
            };
            CSettingsBL.Instance.VcpFlasherType = kind;
            try
            {
                flasher.Download(null, standIn.CreateSerialReader());
                Assert.True(done.Wait(30000), "download did not end");
            }
            finally
            {
                // Put back even if the download or its assertion throws, so later tests start from
                // Simple.
                CSettingsBL.Instance.VcpFlasherType = CSettingsBL.EVcpFlasherType.Simple;
            }
            return result;
        }

        private static byte[][] Tags(params (byte Tag, byte[] Value)[] tags)
        {
            return tags.Select(x => Item(x.Tag, x.Value, 1)).ToArray();
        }

        [Fact]
        public void SimpleModeAcceptsTagsThroughTheirDialogs()
        {
            using (CReaderStandIn standIn = new CReaderStandIn("--password secret --unknown-tags 41 --permission 2:0A0B"))
            {
                // Tag 41 is one the reader was told it does not know.
                byte[] vcp = Vcp(1, Tags((7, Filled(16, 7)), (8, Filled(32, 0x88)), (33, new byte[] { 1, 2, 3, 4 }), (40, new byte[] { 0x40 }),
                    (41, new byte[] { 0x41 })), true);
                // Tag 7 gets the password text, tag 8 key place 4, tag 33 permission place 2 (its
                // last byte), tag 40 the value 1. Tag 41 has no answer and is never asked about.
                var answers = new Dictionary<byte, byte[]> { { 7, Text("secret") }, { 8, new byte[] { 4 } }, { 33, new byte[] { 0, 2 } }, { 40, new byte[] { 1 } } };

                Assert.Equal((CFlasher.EResult.Ok, "VCP download done\r\nSkipped VCP tags unknown to the reader!\r\nSee the log file for details.",
                    "Password 7;KeyPlace 8 Empty;LcProjectIdPermissionPlace 33 0A-0B;GenericAccept 40;"), Download(standIn, vcp, answers));
                Assert.Contains("VCP_ACCEPT_TAG: tag 7 accepted", standIn.Output);
                Assert.Contains("Key place 0x04: type 10, kdf 0, 32 bytes stored", standIn.Output);
                // The stored LC project ID is tag 33's value 1, 2, 3, 4.
                Assert.Contains("Permission place 0x02: LC project ID 01020304", standIn.Output);
                Assert.Contains("VCP_ACCEPT_TAG: tag 40 accepted", standIn.Output);
                Assert.DoesNotContain("VCP_ACCEPT_TAG: tag 41", standIn.Output);
                // The key store sees the key stored through the VCP
                CSerialReader reader = standIn.CreateSerialReader();
                reader.Connect();
                // Reads key place 4 over a new connection, apart from the flasher.
                CGetUserKey key = new CGetUserKey(reader, 4);
                key.TxRx();
                reader.Disconnect();
                Assert.Equal((byte)CKeyInfo.EType.AES256VCP, key.Type);
            }
        }

        [Theory]
        [InlineData(29, 384, "VCP and firmware image successfully downloaded.\r\nPlease wait some seconds until reader has updated.", "SM-6000 image of 384 bytes installed")]
        [InlineData(37, 400, "VCP and custom binary data successfully downloaded.", "CDDL_DATA: 400 bytes received")]
        public void ChosenSecondImageGoesDownAfterTheTags(byte tag, int size, string message, string line)
        {
            using (CReaderStandIn standIn = new CReaderStandIn("--restart-ms 200"))
            {
                // Two images with the same tag: 256 bytes of 0x55, then size bytes of 0x66. image:
                // 1 picks the second one.
                byte[] vcp = Vcp(2, new byte[0][], true, (tag, Filled(256, 0x55)), (tag, Filled(size, 0x66)));

                Assert.Equal((CFlasher.EResult.Ok, message, "2 images;"), Download(standIn, vcp, image: 1));
                // WaitFor polls up to 10 s, so a line printed after TaskCompletedEvent still
                // counts; on failure the output is shown.
                Assert.True(standIn.WaitFor(line), standIn.Output);
                Assert.Contains(string.Format("VCP_ACCEPT_TAG: tag {0} at 5", tag), standIn.Output);
                Assert.DoesNotContain(string.Format("VCP_ACCEPT_TAG: tag {0} at 3", tag), standIn.Output);
            }
        }

        [Fact]
        public void DetailedModeGoesBackOneTag()
        {
            using (CReaderStandIn standIn = new CReaderStandIn())
            {
                byte[] vcp = Vcp(2, Tags((32, new byte[] { 0, 0, 1, 0 })), true);

                var dl = Download(standIn, vcp, kind: CSettingsBL.EVcpFlasherType.Detailed, backAt: 32);
                Assert.Equal((CFlasher.EResult.Ok, "VCP download done"), (dl.Result, dl.Message));
                // Returning Retry at tag 32 goes back to tag 6. From there the walk repeats 6 and
                // 32, and then goes on to 28.
                Assert.Equal("GenericAcceptGetNext 1;" + string.Concat(new[] { 6, 32, 6, 32, 28 }.Select(x => "GenericGetPreviousAcceptGetNext " + x + ";")), dl.Asked);
                Assert.Equal(4, standIn.Output.Split('\n').Count(x => x.StartsWith("VCP_LOAD_PARSE")));
                Assert.Contains("VCP_ACCEPT_TAG: tag 32 accepted", standIn.Output);
            }
        }

        [Theory]
        [InlineData(true, "KeyPlace 8;VCP Download;")]
        [InlineData(false, "KeyPlace 8;")]
        public void ChipIdRestrictedTagsNeedTheReadersChipId(bool match, string asked)
        {
            // The reader gets ChipId; the non-matching row's tags carry 16 bytes of 0xEE instead.
            using (CReaderStandIn standIn = new CReaderStandIn("--chip-id", BitConverter.ToString(ChipId).Replace("-", "")))
            {
                byte[] chipId = match ? ChipId : Filled(16, 0xEE);
                // Only tag 8 raises an accept query in both rows; the "VCP Download" query comes
                // only when the chip IDs match.
                byte[] vcp = Vcp(2, Tags((8, Filled(32, 0x88)), (35, chipId), (34, chipId), (32, new byte[] { 1 })), true);

                Assert.Equal((CFlasher.EResult.Ok, "VCP download done", asked), Download(standIn, vcp));
                Assert.Contains("Key place 0x00: type 10", standIn.Output);
                Assert.Equal(match, standIn.Output.Contains("MIFARE flag set"));
                Assert.Equal(match, standIn.Output.Contains("Key place 0x00: removed"));
                // All keys removed ends the download before the next tag
                Assert.Equal(!match, standIn.Output.Contains("VCP_LOAD_PARSE: tag 32"));
            }
        }

        [Fact]
        public void CancelledAcceptDialogEndsDownload()
        {
            using (CReaderStandIn standIn = new CReaderStandIn())
            {
                byte[] vcp = Vcp(2, Tags((7, Filled(16, 7)), (8, Filled(32, 0x88))), true);

                Assert.Equal((CFlasher.EResult.Cancelled, "VCP download cancelled", "Password 7;"),
                    Download(standIn, vcp, new Dictionary<byte, byte[]> { { 7, null } }));
                Assert.DoesNotContain("tag 8", standIn.Output);
            }
        }
    }
}
