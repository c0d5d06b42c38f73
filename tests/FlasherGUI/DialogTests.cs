/*
 * Opens each dialog of the main window against the shared singletons CLogger, CSettings and
 * CSettingsBL, and drives it through its named controls, which the base class's Find locates. The
 * log and key-store tests check that checkbox choices filter what is shown and are kept in
 * CSettings for the next dialog. The settings test checks that only OK applies the VCP flasher
 * type. The key dialogs run against a serial reader made by CReaderStandIn, and AnswerMessageBoxes
 * collects any message boxes, so an unreachable reader shows up as one error box within a time
 * bound rather than a blocked test.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using FlasherBL;
using FlasherBL.Reader;
using FlasherBL.VCP;
using FlasherGUI;
using FlasherGUI.Forms;
using Tests.Reader;
using Xunit;

namespace Tests.FlasherGUI
{
    /// <summary>
    /// The dialogs FormMain opens: log, settings, key store, set key, reader info.
    /// </summary>
    public class DialogTests : GuiTestBase
    {
        /// <summary>
        /// Adds an entry to the shared logger; the base constructor clears the log and shows all
        /// types, so each test starts from an empty, unfiltered log.
        /// </summary>
        private static void Log(CLogObject.EType type, string text)
        {
            CLogger.Instance.Add(new CLogObject(type, text));
        }

        [Fact]
        public void Log_ListsEntries_CheckBoxesFilter_ChoiceIsKept()
        {
            // One entry per filter group: a TX frame for the frames box, RX raw data for the raw
            // box, progress info for the info box, and an error that no checkbox touched here
            // hides.
            Log(CLogObject.EType.TX_FRAME, "frame");
            Log(CLogObject.EType.RX_DATA, "raw");
            Log(CLogObject.EType.PROGRESS_INFO, "info");
            Log(CLogObject.EType.ERROR_INFO, "error");
            using (var form = new FormLog())
            {
                form.Show();
                DataGridView grid = Find<DataGridView>(form, "dataGridView1");
                // All types are shown at this point, so all four entries appear as rows.
                Assert.Equal(4, grid.Rows.Count);

                Find<CheckBox>(form, "cbxShowFrames").Checked = false;
                Find<CheckBox>(form, "cbxShowRawData").Checked = false;
                // Unchecking boxes filters CLogger's LogList itself, not just the grid, and the
                // grid follows it with 2 rows.
                Assert.Equal(new[] { "info", "error" }, CLogger.Instance.LogList.Select(x => x.Details).ToArray());
                Assert.Equal(2, grid.Rows.Count);
                Find<CheckBox>(form, "cbxShowInfo").Checked = false;
                Assert.Equal(new[] { "error" }, CLogger.Instance.LogList.Select(x => x.Details).ToArray());
                // Checking raw data again brings its entry back, so filtering hides stored entries
                // rather than deleting them.
                Find<CheckBox>(form, "cbxShowRawData").Checked = true;
                Assert.Equal(new[] { "raw", "error" }, CLogger.Instance.LogList.Select(x => x.Details).ToArray());
                form.Close();
            }
            // After the form is closed, the checkbox choices are found in CSettings: frames off,
            // raw data on, info off.
            Assert.False(CSettings.Instance.ShowLoggedFrames);
            Assert.True(CSettings.Instance.ShowLoggedRawData);
            Assert.False(CSettings.Instance.ShowLoggedInfos);

            // The logger is reset to show everything, so the next form can only get its filter
            // back from CSettings.
            CLogger.Instance.ShownLogTypes = CLogObject.EType.ALL;
            using (var form = new FormLog())
            {
                Assert.False(Find<CheckBox>(form, "cbxShowFrames").Checked);
                Assert.True(Find<CheckBox>(form, "cbxShowRawData").Checked);
                // The expected mask shows that the frames box covers TX_FRAME, RX_FRAME_GOOD and
                // RX_FRAME_BAD, while the info box covers PROGRESS_INFO.
                Assert.Equal(CLogObject.EType.ALL & ~(CLogObject.EType.TX_FRAME | CLogObject.EType.RX_FRAME_GOOD | CLogObject.EType.RX_FRAME_BAD
                    | CLogObject.EType.PROGRESS_INFO), CLogger.Instance.ShownLogTypes);
            }
        }

        /// <summary>
        /// The base constructor sets the type to Simple, which is why rbSimple starts checked.
        /// </summary>
        [Fact]
        public void Settings_SwitchesVcpFlasherType_OnlyOnOK()
        {
            using (var form = new FormSettings())
            {
                form.Show();
                Assert.True(Find<RadioButton>(form, "rbSimple").Checked);
                Find<RadioButton>(form, "rbDetailed").Checked = true;
                // Cancel leaves the setting at Simple even though the Detailed radio button was
                // checked.
                Find<Button>(form, "btnCancel").PerformClick();
                Assert.Equal(CSettingsBL.EVcpFlasherType.Simple, CSettingsBL.Instance.VcpFlasherType);
                Find<Button>(form, "btnOK").PerformClick();
                Assert.Equal(CSettingsBL.EVcpFlasherType.Detailed, CSettingsBL.Instance.VcpFlasherType);
            }
            // A fresh settings form reads the stored type, so Detailed must now be preselected.
            using (var form = new FormSettings())
            {
                Assert.True(Find<RadioButton>(form, "rbDetailed").Checked);
            }
        }

        [Fact]
        public void KeyStoreForm_ShowsThePlaces_HidesEmptyOnes()
        {
            using (var standIn = new CReaderStandIn())
            {
                CSerialReader reader = standIn.CreateSerialReader();
                // Stores a zeroed 16-byte AES-128 key at place 0x03 on the reader, giving the
                // store exactly one filled place.
                new CUserKeyStore().SetKey(reader, new CKeyInfo((byte)CKeyInfo.EType.AES128, 0, 0x03), new byte[16]);
                using (var form = new FormShowKeyStore(reader))
                {
                    form.Show();
                    // Lets pending window messages run before the rows are counted.
                    Application.DoEvents();
                    DataGridView grid = Find<DataGridView>(form, "dataGridView1");
                    // With empty places shown, the grid has one row for each of the 0x88 (136)
                    // places.
                    Assert.Equal(0x88, grid.Rows.Count);
                    Find<CheckBox>(form, "cbxHideEmptyKeyPlaces").Checked = true;
                    // Hiding empty places leaves only the key set above, whose type is shown as
                    // AES 128.
                    Assert.Equal(1, grid.Rows.Count);
                    Assert.Equal("AES 128", grid.Rows[0].Cells["TypeString"].FormattedValue);
                    form.Close();
                }
            }
            // The hide-empty choice is kept in CSettings after the form closes.
            Assert.True(CSettings.Instance.HideEmptyKeyPlaces);
        }

        [Fact]
        public void SetKey_TakesPlaceTypeUsageAndKeyBytes()
        {
            // The place is given as USER_KEY at index 5, yet the type box starts at AES 128,
            // matching the AES128 type read back below.
            using (var form = new FormSetKey(new CKeyInfo((byte)CKeyInfo.EType.USER_KEY, 0, 0x05)))
            {
                Button ok = Find<Button>(form, "btnOK");
                Assert.Equal("AES 128", Find<ComboBox>(form, "cbxType").Text);
                // OK stays disabled until the key text holds a complete key.
                Assert.False(ok.Enabled);
                // 30 hex digits are only 15 bytes, one short of an AES-128 key, so OK stays off.
                Find<TextBox>(form, "tbxKey").Text = "00112233445566778899AABBCCDDEE";
                Assert.False(ok.Enabled);
                // 16 bytes written with spaces between them are accepted and enable OK.
                Find<TextBox>(form, "tbxKey").Text = "00 11 22 33 44 55 66 77 88 99 AA BB CC DD EE FF";
                Assert.True(ok.Enabled);
                // Per the assertion below, KDF entry 1 selects ZENDENIX.
                Find<ComboBox>(form, "cbxKdf").SelectedIndex = 1;
                Assert.Equal(0x05, form.KeyInfo.Index);
                Assert.Equal(CKeyInfo.EType.AES128, form.KeyInfo.Type);
                Assert.Equal(CKeyInfo.EKdf.ZENDENIX, form.KeyInfo.Kdf);
                Assert.Equal(16, form.Key.Count);
                Find<NumericUpDown>(form, "nudPlace").Text = "12";
                // Under Mono a place typed over a committed one does not reach Value; the box's text is the place used
                Find<NumericUpDown>(form, "nudPlace").Text = "9";
                // The index follows the last typed text, 9, not the 12 typed before it.
                Assert.Equal(0x09, form.KeyInfo.Index);
                // The hex label shows the place as 0x plus two hex digits.
                Assert.Equal("0x09", Find<Label>(form, "lblHexPlace").Text);
            }
        }

        [Fact]
        public void ReaderInfo_ShowsChipIdAndVersions()
        {
            // The reader is started with a chip ID, a hardware PID and an OS version, so the
            // form's formatting of each can be checked.
            using (var standIn = new CReaderStandIn("--chip-id C11D0042 --hw-pid 4 --os-version 01020304"))
            using (var form = new FormReaderInfo(standIn.CreateSerialReader()))
            {
                // Showing the form and pumping messages must raise no message box when the reader
                // answers.
                var boxes = AnswerMessageBoxes(() => { form.Show(); Application.DoEvents(); });
                Assert.Empty(boxes);
                var items = Find<ListView>(form, "lvInfo").Items.Cast<ListViewItem>().ToDictionary(x => x.Text, x => x.SubItems[1].Text);
                // The chip ID is shown as spaced hex bytes, the PID as hex with its model name,
                // and the OS version in dotted form.
                Assert.Equal("C1 1D 00 42", items["Chip ID"]);
                Assert.Equal("0x04 (SM-6300)", items["Hardware PID"]);
                Assert.Equal("1.2.3.4", items["OS version"]);
            }
        }

        [Fact]
        public void ReaderInfo_UnreachableReader_GivesErrorBoxNotAHang()
        {
            using (var standIn = new CReaderStandIn())
            {
                // The reader is stopped before the serial reader is created, so every request goes
                // unanswered.
                standIn.StopReader();
                CSerialReader reader = standIn.CreateSerialReader();
                var watch = Stopwatch.StartNew();
                using (var form = new FormReaderInfo(reader))
                {
                    var boxes = AnswerMessageBoxes(() => { form.Show(); Application.DoEvents(); });
                    // Exactly one error box must appear, naming the 2000 ms reply timeout.
                    Assert.Equal(new[] { "Reader Info Error", "No reader response within 2000 ms" }, boxes.Single());
                }
                // 5000 ms leaves room beyond the 2000 ms timeout while still catching a form that
                // waits without limit.
                Assert.True(watch.ElapsedMilliseconds < 5000);
            }
        }
    }
}
