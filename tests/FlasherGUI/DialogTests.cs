using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using FlasherBL;
using FlasherBL.VCP;
using FlasherGUI;
using FlasherGUI.Forms;
using Xunit;

namespace Tests.FlasherGUI
{
    /// <summary>
    /// The dialogs FormMain opens: log, settings, about, key store, set key, reader info.
    /// </summary>
    public class DialogTests : GuiTestBase
    {
        private static void Log(CLogObject.EType type, string text)
        {
            CLogger.Instance.Add(new CLogObject(type, text));
        }

        [Fact]
        public void Log_ListsEntries_CheckBoxesFilter_ChoiceIsKept()
        {
            Log(CLogObject.EType.TX_FRAME, "frame");
            Log(CLogObject.EType.RX_DATA, "raw");
            Log(CLogObject.EType.PROGRESS_INFO, "info");
            Log(CLogObject.EType.ERROR_INFO, "error");
            using (var form = new FormLog())
            {
                form.Show();
                DataGridView grid = Find<DataGridView>(form, "dataGridView1");
                Assert.Equal(4, grid.Rows.Count);

                Find<CheckBox>(form, "cbxShowFrames").Checked = false;
                Find<CheckBox>(form, "cbxShowRawData").Checked = false;
                Assert.Equal(new[] { "info", "error" }, CLogger.Instance.LogList.Select(x => x.Details).ToArray());
                Assert.Equal(2, grid.Rows.Count);
                Find<CheckBox>(form, "cbxShowInfo").Checked = false;
                Assert.Equal(new[] { "error" }, CLogger.Instance.LogList.Select(x => x.Details).ToArray());
                Find<CheckBox>(form, "cbxShowRawData").Checked = true;
                Assert.Equal(new[] { "raw", "error" }, CLogger.Instance.LogList.Select(x => x.Details).ToArray());
                form.Close();
            }
            Assert.False(CSettings.Instance.ShowLoggedFrames);
            Assert.True(CSettings.Instance.ShowLoggedRawData);
            Assert.False(CSettings.Instance.ShowLoggedInfos);

            CLogger.Instance.ShownLogTypes = CLogObject.EType.ALL;
            using (var form = new FormLog())
            {
                Assert.False(Find<CheckBox>(form, "cbxShowFrames").Checked);
                Assert.True(Find<CheckBox>(form, "cbxShowRawData").Checked);
                Assert.Equal(CLogObject.EType.ALL & ~(CLogObject.EType.TX_FRAME | CLogObject.EType.RX_FRAME_GOOD | CLogObject.EType.RX_FRAME_BAD
                    | CLogObject.EType.PROGRESS_INFO), CLogger.Instance.ShownLogTypes);
            }
        }

        [Fact]
        public void Settings_SwitchesVcpFlasherType_OnlyOnOK()
        {
            using (var form = new FormSettings())
            {
                form.Show();
                Assert.True(Find<RadioButton>(form, "rbSimple").Checked);
                Find<RadioButton>(form, "rbDetailed").Checked = true;
                Find<Button>(form, "btnCancel").PerformClick();
                Assert.Equal(CSettingsBL.EVcpFlasherType.Simple, CSettingsBL.Instance.VcpFlasherType);
                Find<Button>(form, "btnOK").PerformClick();
                Assert.Equal(CSettingsBL.EVcpFlasherType.Detailed, CSettingsBL.Instance.VcpFlasherType);
            }
            using (var form = new FormSettings())
            {
                Assert.True(Find<RadioButton>(form, "rbDetailed").Checked);
            }
        }

        [Fact]
        public void About_ShowsProductAndVersion()
        {
            using (var form = new FormAbout())
            {
                Assert.Equal("ZENDENIX Flasher Pro", Find<Label>(form, "lblProduct").Text);
                Assert.Equal("Version 1.0.0", Find<Label>(form, "lblVersion").Text);
                Assert.NotNull(Find<PictureBox>(form, "pbxLogo").Image);
            }
        }

        [Fact]
        public void KeyStore_ReadsEveryPlace_DeletesAndSetsKeys()
        {
            var reader = new CFakeReader();
            reader.Keys[0x02] = new byte[] { 4, 1, 0xAA, 0xBB, 0xCC };
            reader.Keys[0x10] = new byte[] { 5, 7, 0x01, 0x02, 0x03 };
            var store = new CUserKeyStore();
            store.ReadUserKeyStore(reader);
            Assert.Equal(0x88, store.Count);
            Assert.False(reader.Connected);
            Assert.Equal(CKeyInfo.EType.AES128, store[2].Type);
            Assert.Equal(CKeyInfo.EKdf.ZENDENIX, store[2].Kdf);
            Assert.Equal("AABBCC", store[2].Fingerprint);
            Assert.Equal(CKeyInfo.EType.SECOND_PLACE, store[0x11].Type);
            Assert.Equal(CKeyInfo.EType.EMPTY, store[0x12].Type);
            Assert.Equal("Volatile", store[0x85].StorageType);

            store.DeleteKey(reader, 0x10);
            Assert.Equal(CKeyInfo.EType.EMPTY, store[0x10].Type);
            Assert.Equal(CKeyInfo.EType.EMPTY, store[0x11].Type);

            store.SetKey(reader, new CKeyInfo((byte)CKeyInfo.EType.DES, 0, 0x20), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
            Assert.Equal(new byte[] { 1, 0, 1, 2, 3, 4, 5, 6, 7, 8 }.Take(5), reader.Keys[0x20]);
            Assert.Equal(CKeyInfo.EType.DES, store[0x20].Type);
            Assert.Equal(0x88, store.Count);
        }

        [Fact]
        public void KeyStoreForm_ShowsThePlaces_HidesEmptyOnes()
        {
            var reader = new CFakeReader();
            reader.Keys[0x03] = new byte[] { 4, 0, 0x11, 0x22, 0x33 };
            using (var form = new FormShowKeyStore(reader))
            {
                form.Show();
                Application.DoEvents();
                DataGridView grid = Find<DataGridView>(form, "dataGridView1");
                Assert.Equal(0x88, grid.Rows.Count);
                Find<CheckBox>(form, "cbxHideEmptyKeyPlaces").Checked = true;
                Assert.Equal(1, grid.Rows.Count);
                Assert.Equal("AES 128", grid.Rows[0].Cells["TypeString"].FormattedValue);
                form.Close();
            }
            Assert.True(CSettings.Instance.HideEmptyKeyPlaces);
        }

        [Fact]
        public void SetKey_TakesPlaceTypeUsageAndKeyBytes()
        {
            using (var form = new FormSetKey(new CKeyInfo((byte)CKeyInfo.EType.USER_KEY, 0, 0x05)))
            {
                Button ok = Find<Button>(form, "btnOK");
                Assert.Equal("AES 128", Find<ComboBox>(form, "cbxType").Text);
                Assert.False(ok.Enabled);
                Find<TextBox>(form, "tbxKey").Text = "00112233445566778899AABBCCDDEE";
                Assert.False(ok.Enabled);
                Find<TextBox>(form, "tbxKey").Text = "00 11 22 33 44 55 66 77 88 99 AA BB CC DD EE FF";
                Assert.True(ok.Enabled);
                Find<ComboBox>(form, "cbxKdf").SelectedIndex = 1;
                Assert.Equal(0x05, form.KeyInfo.Index);
                Assert.Equal(CKeyInfo.EType.AES128, form.KeyInfo.Type);
                Assert.Equal(CKeyInfo.EKdf.ZENDENIX, form.KeyInfo.Kdf);
                Assert.Equal(16, form.Key.Count);
                Find<NumericUpDown>(form, "nudPlace").Text = "12";
                // Under Mono a place typed over a committed one does not reach Value; the box's text is the place used
                Find<NumericUpDown>(form, "nudPlace").Text = "9";
                Assert.Equal(0x09, form.KeyInfo.Index);
            }
        }

        [Fact]
        public void ReaderInfo_ShowsChipIdAndVersions()
        {
            using (var form = new FormReaderInfo(new CFakeReader { Name = "COM3" }))
            {
                var boxes = AnswerMessageBoxes(() => { form.Show(); Application.DoEvents(); });
                Assert.Empty(boxes);
                var items = Find<ListView>(form, "lvInfo").Items.Cast<ListViewItem>().ToDictionary(x => x.Text, x => x.SubItems[1].Text);
                Assert.Equal("C1 1D 00 42", items["Chip ID"]);
                Assert.Equal("0x04 (SM-6300)", items["Hardware PID"]);
                Assert.Equal("1.2.3.4", items["OS version"]);
            }
        }

        [Fact]
        public void ReaderInfo_UnreachableReader_GivesErrorBoxNotAHang()
        {
            var reader = new CFakeReader { Silent = true, ReadTimeout = 300 };
            var watch = Stopwatch.StartNew();
            using (var form = new FormReaderInfo(reader))
            {
                var boxes = AnswerMessageBoxes(() => { form.Show(); Application.DoEvents(); });
                Assert.Equal("Reader Info Error", boxes.Single()[0]);
                Assert.False(reader.Connected);
            }
            Assert.True(watch.ElapsedMilliseconds < 5000);
        }
    }
}
