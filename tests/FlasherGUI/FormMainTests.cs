/*
 * Drives FormMain as a user would: starting with arguments, opening files from the command line,
 * from the recent-files drop-down or by a drop on groupBox1, choosing port and baud rate, running
 * downloads and reopening after a close. Controls are reached by name; the protected drag handlers
 * and the private tooltip field are reached by reflection. Downloads run against a reader from
 * CReaderStandIn: DownloadThroughWindow clicks Download and pumps window messages until the button
 * text turns back from Cancel, while timers on the UI thread answer the password and
 * permission-place dialogs that open mid-download. AnswerMessageBoxes from GuiTestBase answers and
 * records any message boxes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FlasherBL;
using FlasherGUI;
using FlasherGUI.Forms;
using Tests.Files;
using Tests.Reader;
using Xunit;

namespace Tests.FlasherGUI
{
    /// <summary>
    /// What a user does in Flasher Pro's main window.
    /// </summary>
    public class FormMainTests : GuiTestBase
    {
        private static string Label(Form form, string name)
        {
            return Find<Label>(form, name).Text;
        }

        private static ToolStripDropDownItem RecentFiles(Form form)
        {
            // The recent-files menu is a drop-down item of toolStrip1 named tsddRecentFiles.
            return (ToolStripDropDownItem)ToolStrip(form).Items["tsddRecentFiles"];
        }

        private static string[] RecentEntries(Form form)
        {
            // Only items carrying a Tag are kept, and the Tag is read as the file path, so any
            // untagged menu items drop out.
            return RecentFiles(form).DropDownItems.Cast<ToolStripItem>().Where(x => x.Tag != null).Select(x => (string)x.Tag).ToArray();
        }

        [Fact]
        public void Start_DeveloperKeepsSettingsButton_OthersNot()
        {
            // With -developer the Settings button stays in the tool strip.
            using (var form = new FormMain(new[] { "-developer" }))
            {
                Assert.True(ToolStrip(form).Items.ContainsKey("tsbSettings"));
                Assert.Contains("V", form.Text);
            }
            // Without arguments the Settings button is gone while About remains.
            using (var form = new FormMain(new string[0]))
            {
                Assert.False(ToolStrip(form).Items.ContainsKey("tsbSettings"));
                Assert.True(ToolStrip(form).Items.ContainsKey("tsbAbout"));
            }
        }

        [Fact]
        public void Start_WithFilePath_OpensIt()
        {
            // WriteFile puts the image in this test's temporary folder and returns its full path.
            string file = WriteFile("image.bin", CTestFiles.Image6000());
            using (var form = new FormMain(new[] { file }))
            {
                Assert.Equal("SM-6000 test image", Label(form, "lblDescription"));
                // The file name label shows only the name, not the full path returned by
                // WriteFile.
                Assert.Equal("image.bin", Label(form, "lblFilename"));
                Assert.NotEqual(string.Empty, Label(form, "lblCreationDate"));
                // The info tooltip is a component, reached by its field.
                var toolTip = (ToolTip)typeof(FormMain).GetField("toolTipFlasherFile", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                Assert.NotEqual(string.Empty, toolTip.GetToolTip(Find<PictureBox>(form, "pbxInfo")));
                // Opening from the command line puts the path into the recent list as its only
                // entry.
                Assert.Equal(new[] { file }, RecentEntries(form));
            }
        }

        [Fact]
        public void OpenInvalidFile_SaysSo_AndLeavesRecentList()
        {
            string good = WriteFile("good.bin", CTestFiles.Image6000());
            string bad = WriteFile("bad.bin", new byte[] { 1, 2, 3 });
            // The bad file comes first in the stored list, ahead of the good one.
            CSettings.Instance.RecentFileList = new System.Collections.Specialized.StringCollection { bad, good };
            FormMain form = null;
            // The constructor opens the file itself, so it has to run inside AnswerMessageBoxes
            // for the error box to be answered and recorded.
            var boxes = AnswerMessageBoxes(() => form = new FormMain(new[] { bad }));
            using (form)
            {
                Assert.Single(boxes);
                Assert.Equal("Open File Error", boxes[0][0]);
                Assert.Equal("Invalid flasher file.", boxes[0][1]);
                // The failed open removes the bad path from the recent list, leaves the good one,
                // and keeps Download disabled.
                Assert.Equal(new[] { good }, RecentEntries(form));
                Assert.False(Find<Button>(form, "btnStart").Enabled);
            }
        }
    

        [Fact]
        public void RecentList_ClickOpens_GoneFileAsksToBeRemoved()
        {
            string file = WriteFile("recent.bin", CTestFiles.Image6000());
            string gone = Path.Combine(Folder, "gone.bin");
            // MaxEntries extra names make the stored list longer than the menu can hold; these
            // names are never opened.
            string[] more = Enumerable.Range(0, CMruManager.MaxEntries).Select(i => "more" + i).ToArray();
            CSettings.Instance.RecentFileList = new System.Collections.Specialized.StringCollection { gone, file };
            CSettings.Instance.RecentFileList.AddRange(more);
            using (var form = new FormMain(new string[0]))
            {
                // The list keeps the newest MaxEntries files
                Assert.Equal(new[] { gone, file }.Concat(more).Take(CMruManager.MaxEntries), RecentEntries(form));
                // Clicking the entry opens that file and moves it to the front, ahead of gone.
                RecentFiles(form).DropDownItems.Cast<ToolStripItem>().Single(x => (string)x.Tag == file).PerformClick();
                Assert.Equal("SM-6000 test image", Label(form, "lblDescription"));
                Assert.Equal(new[] { file, gone }.Concat(more).Take(CMruManager.MaxEntries), RecentEntries(form));

                // The missing file raises a box that is answered Yes, which removes its entry.
                var boxes = AnswerMessageBoxes(() =>
                    RecentFiles(form).DropDownItems.Cast<ToolStripItem>().Single(x => (string)x.Tag == gone).PerformClick(), DialogResult.Yes);
                Assert.Equal("File not found", boxes.Single()[0]);
                // After the removal the menu holds MaxEntries - 1 entries, so no name from beyond
                // the earlier cut comes back.
                Assert.Equal(new[] { file }.Concat(more).Take(CMruManager.MaxEntries - 1), RecentEntries(form));
            }
        }

        [Fact]
        public void DragAndDropOfOneFile_OpensIt()
        {
            string file = WriteFile("dropped.bin", CTestFiles.Image6000());
            using (var form = new FormMain(new string[0]))
            {
                GroupBox target = Find<GroupBox>(form, "groupBox1");
                // groupBox1 is the drop target and must accept drops.
                Assert.True(target.AllowDrop);
                var data = new DataObject(DataFormats.FileDrop, new[] { file });
                // The event starts with Effect None; the drag-enter handler has to set it to Copy
                // for a single file.
                var enter = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                // A drop arrives through the group box's protected event methods.
                typeof(Control).GetMethod("OnDragEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { enter });
                Assert.Equal(DragDropEffects.Copy, enter.Effect);
                var drop = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
                typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { drop });
                Assert.Equal("SM-6000 test image", Label(form, "lblDescription"));

                // Two dropped files must leave Effect at None, so the window accepts only one file
                // per drop.
                var two = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file, file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
                typeof(Control).GetMethod("OnDragEnter", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { two });
                Assert.Equal(DragDropEffects.None, two.Effect);
            }
        }

        [Fact]
        public void ChooseReader_DownloadNeedsFileAndCompleteReader()
        {
            string file = WriteFile("image.bin", CTestFiles.Image6000());
            using (var form = new FormMain(new string[0]))
            {
                Button download = Find<Button>(form, "btnStart");
                ComboBox port = Find<ComboBox>(form, "cbxReaderComPort");
                ComboBox baud = Find<ComboBox>(form, "cbxBaudrate");
                Find<RadioButton>(form, "rbUseComPort").Checked = true;
                // The test adds COM7 itself, since it cannot rely on real ports being listed.
                port.Items.Add("COM7");
                port.SelectedItem = "COM7";
                // A chosen port alone is not enough without an opened file.
                Assert.False(download.Enabled);

                DropFile(form, file);
                // Opening the file fills the baud list with the flasher's supported rates as
                // strings, in the same order.
                Assert.Equal(CFlasherFactory.Instance.GetFlasher(file).SupportedBaudrates.Select(x => x.ToString()), baud.Items.Cast<string>());
                // Clearing the selection is tested only when more than one rate is offered, and a
                // rate is selected again afterwards.
                if (baud.Items.Count > 1)
                {
                    baud.SelectedIndex = -1;
                    Assert.False(download.Enabled);
                    baud.SelectedIndex = 0;
                }
                Assert.True(download.Enabled);

                // USB/FTDI: with no such port chosen the reader choice is not complete.
                Find<RadioButton>(form, "rbUseUsbPort").Checked = true;
                // With USB chosen, Download must be off whether or not the USB port box is
                // visible.
                Assert.False(Find<ComboBox>(form, "cbxReaderUsbPort").Visible && download.Enabled);
                Assert.False(download.Enabled);
                // Switching back to the COM port restores the complete choice and enables Download
                // again.
                Find<RadioButton>(form, "rbUseComPort").Checked = true;
                Assert.True(download.Enabled);
            }
        }

        /// <summary>
        /// Chooses the stand-in's port, clicks Download and runs the window until the download
        /// ends; returns the message boxes shown.
        /// </summary>
        private static List<string[]> DownloadThroughWindow(FormMain form, CReaderStandIn standIn)
        {
            // The form is shown before clicking so that its message loop can process the
            // download's updates.
            form.Show();
            ComboBox port = Find<ComboBox>(form, "cbxReaderComPort");
            // The reader's host port is added to the list by hand and selected.
            port.Items.Add(standIn.HostPort);
            port.SelectedItem = standIn.HostPort;
            Find<ComboBox>(form, "cbxBaudrate").SelectedItem = "115200";
            Button download = Find<Button>(form, "btnStart");
            var boxes = AnswerMessageBoxes(() =>
            {
                download.PerformClick();
                // The button reading Cancel right after the click shows the download runs in the
                // background and the click returned at once.
                Assert.Equal("Cancel", download.Text);
                var sw = System.Diagnostics.Stopwatch.StartNew();
                // Window messages are pumped until the button text turns back from Cancel, for at
                // most 30000 ms, so a hung download ends the wait rather than the test run.
                while (download.Text == "Cancel" && sw.ElapsedMilliseconds < 30000)
                {
                    Application.DoEvents();
                }
            });
            // Download as the button text shows the download finished rather than hitting the time
            // limit.
            Assert.Equal("Download", download.Text);
            return boxes;
        }

        [Fact]
        public void Download_RunsOnWorker_ReportsThroughTheWindow()
        {
            // The image is built with 4 and 4, the same values the reader is given for --hw-pid
            // and --os-pid.
            string file = WriteFile("image.bin", CTestFiles.Image6000(4, 4));
            using (var standIn = new CReaderStandIn("--hw-pid 4 --os-pid 4 --restart-ms 300"))
            using (var form = new FormMain(new[] { file }))
            {
                Assert.Equal(new[] { "Download Done", "Download successfully completed" }, DownloadThroughWindow(form, standIn).Single());
                // A good received frame in the log shows reader traffic was recorded during the
                // download.
                Assert.Contains(CLogger.Instance.LogList, x => x.Type == CLogObject.EType.RX_FRAME_GOOD);
            }
        }

        [Fact]
        public void VcpDownload_RefusedPasswordKeepsItsDialog_RightOneIsAccepted()
        {
            // The package holds one tag-26 item of 16 filled bytes.
            string file = WriteFile("package.vcp", CTestFiles.Vcp(2, new[] { CTestFiles.Item(26, CTestFiles.Filled(16, 26), 1) }, true));
            var refusals = new List<string>();
            using (var standIn = new CReaderStandIn("--password secret"))
            using (var form = new FormMain(new[] { file }))
            using (var timer = new Timer { Interval = 50 })
            {
                // Types a wrong password into the dialog, then, once it shows the refusal, the right one
                timer.Tick += (s, e) =>
                {
                    // A null dialog means the password dialog is not open on this tick.
                    FormVcpPassword dialog = Application.OpenForms.OfType<FormVcpPassword>().SingleOrDefault();
                    string refusal = dialog == null ? null : Find<Label>(dialog, "lblError").Text;
                    // A fresh dialog has an empty error label, a refused one shows text. For the
                    // first answer the label must be empty, and for the second it must not be, so
                    // a tick never answers the same dialog state twice. Two answers are the limit.
                    if (dialog != null && refusals.Count < 2 && (refusals.Count == 0) == (refusal == string.Empty))
                    {
                        refusals.Add(refusal);
                        // The first answer is wrong and the second matches the reader's --password
                        // option.
                        Find<TextBox>(dialog, "tbxPassword").Text = refusals.Count == 1 ? "wrong" : "secret";
                        Find<Button>(dialog, "btnOK").PerformClick();
                    }
                };
                timer.Start();
                Assert.Equal(new[] { "Download Done", "VCP download done" }, DownloadThroughWindow(form, standIn).Single());
                Assert.Equal(2, refusals.Count);
                // The second dialog showed a non-empty refusal text.
                Assert.NotEqual(string.Empty, refusals[1]);
                // The reader's output records the wrong password before the tag is accepted.
                Assert.Contains("VCP_ACCEPT_TAG: wrong password", standIn.Output);
                Assert.Contains("VCP_ACCEPT_TAG: tag 26 accepted", standIn.Output);
            }
        }

        [Fact]
        public void VcpDownload_TypedPermissionPlaceIsShownListedAndStored()
        {
            // The tag-33 item carries bytes 1, 2, 3, 4, which reappear in the reader output as LC
            // project ID 01020304.
            string file = WriteFile("package.vcp", CTestFiles.Vcp(2, new[] { CTestFiles.Item(33, new byte[] { 1, 2, 3, 4 }, 1) }, true));
            string shown = null;
            using (var standIn = new CReaderStandIn("--permission 0:0A0B"))
            using (var form = new FormMain(new[] { file }))
            using (var timer = new Timer { Interval = 50 })
            {
                // Reads the places, types place 2 over the selected text as under Mono, notes label and list, accepts; a dialog left open is closed
                timer.Tick += (s, e) =>
                {
                    FormSelectPermissionPlace dialog = Application.OpenForms.OfType<FormSelectPermissionPlace>().SingleOrDefault();
                    // shown is still null only on the first dialog, so the place is chosen once;
                    // any later dialog is closed.
                    if (dialog != null && shown == null)
                    {
                        // Get Info reads the places from the reader before a place is typed.
                        Find<Button>(dialog, "btnGetInfo").PerformClick();
                        Find<NumericUpDown>(dialog, "nudPlace").Text = "2";
                        // Records the hex label and the list's selected index together, so both
                        // must follow the typed text 2.
                        shown = Label(dialog, "lblHexPlace") + " " + Find<ListView>(dialog, "lvPlaces").SelectedIndices[0];
                        Find<Button>(dialog, "btnOK").PerformClick();
                    }
                    else if (dialog != null)
                    {
                        dialog.Close();
                    }
                };
                timer.Start();
                Assert.Equal(new[] { "Download Done", "VCP download done" }, DownloadThroughWindow(form, standIn).Single());
                // Place 2 shows as 0x02 and also as the selected row at index 2.
                Assert.Equal("0x02 2", shown);
                // The reader stored the item's bytes at the typed place.
                Assert.Contains("Permission place 0x02: LC project ID 01020304", standIn.Output);
            }
        }

        /// <summary>
        /// Opens a file the way a drop on the window does.
        /// </summary>
        private static void DropFile(FormMain form, string file)
        {
            // Calls only the drop handler, without the drag-enter step.
            var data = new DataObject(DataFormats.FileDrop, new[] { file });
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Find<GroupBox>(form, "groupBox1"), new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy) });
        }

        [Fact]
        public void CloseAndStartAgain_SettingsAndRecentFilesAreBack()
        {
            string file = WriteFile("image.bin", CTestFiles.Image6000());
            using (var form = new FormMain(new[] { "-developer", file }))
            {
                form.Show();
                Find<RadioButton>(form, "rbUseComPort").Checked = true;
                ComboBox port = Find<ComboBox>(form, "cbxReaderComPort");
                port.Items.Add("COM9");
                port.SelectedItem = "COM9";
                Find<ComboBox>(form, "cbxBaudrate").SelectedItem = "115200";
                // Position and size are set before closing so that the close can save them.
                form.Location = new System.Drawing.Point(40, 30);
                form.Size = new System.Drawing.Size(700, 400);
                // Setting Detailed here, then Simple again before Restart, means Detailed can only
                // come back from the saved file.
                CSettingsBL.Instance.VcpFlasherType = CSettingsBL.EVcpFlasherType.Detailed;
                form.Close();
            }
            // Closing writes the settings file at CSettings.FilePath, which the base class set to
            // the temporary folder.
            Assert.True(File.Exists(CSettings.FilePath));

            CSettingsBL.Instance.VcpFlasherType = CSettingsBL.EVcpFlasherType.Simple;
            // Restart discards the settings instance so that the next access reads the file again.
            Restart();
            using (var form = new FormMain(new string[0]))
            {
                Assert.Equal(new[] { file }, RecentEntries(form));
                Assert.Equal("COM9", Find<ComboBox>(form, "cbxReaderComPort").Text);
                // The size is checked on the form, but the location is checked in CSettings, since
                // the new form is never shown.
                Assert.Equal(new System.Drawing.Size(700, 400), form.Size);
                Assert.Equal(new System.Drawing.Point(40, 30), CSettings.Instance.FormMainLocation);
                Assert.Equal("115200", CSettings.Instance.ReaderBaudrate);
                Assert.Equal(CSettingsBL.EVcpFlasherType.Detailed, CSettingsBL.Instance.VcpFlasherType);
            }
        }
    }
}
