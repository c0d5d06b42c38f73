using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FlasherBL;
using FlasherGUI;
using Xunit;

namespace Tests.FlasherGUI
{
    /// <summary>
    /// The parts the jobs rest on: settings file round trip, recent-file list.
    /// </summary>
    public class BranchTests : GuiTestBase
    {
        [Fact]
        public void Settings_RoundTrip_KeepsEveryValue_AndCSettingsBL()
        {
            Assert.False(File.Exists(CSettings.FilePath));
            Assert.Null(CSettings.Instance.RecentFileList);
            CSettings s = CSettings.Instance;
            s.IsDeveloper = true;
            s.FormMainSize = new Size(610, 360);
            s.FormMainLocation = new Point(5, 6);
            s.FormMainWindowState = FormWindowState.Maximized;
            s.ComSelected = 2;
            s.ReaderPort = "FTDI: FT123";
            s.ReaderBaudrate = "1000000";
            s.RecentFileList = new StringCollection { "a.bin", "b.vcp" };
            s.OpenFilePath = "/some/folder";
            s.ShowLoggedFrames = false;
            s.ShowLoggedRawData = false;
            s.ShowLoggedInfos = true;
            s.FormLogSize = new Size(700, 500);
            s.FormLogLocation = new Point(1, 2);
            s.HideEmptyKeyPlaces = true;
            CSettingsBL.Instance.VcpFlasherType = CSettingsBL.EVcpFlasherType.Detailed;
            s.Save();

            CSettingsBL.Instance.VcpFlasherType = CSettingsBL.EVcpFlasherType.Simple;
            Restart();
            CSettings r = CSettings.Instance;
            Assert.NotSame(s, r);
            Assert.False(r.IsDeveloper);
            Assert.Equal(new Size(610, 360), r.FormMainSize);
            Assert.Equal(new Point(5, 6), r.FormMainLocation);
            Assert.Equal(FormWindowState.Maximized, r.FormMainWindowState);
            Assert.Equal(2, r.ComSelected);
            Assert.Equal("FTDI: FT123", r.ReaderPort);
            Assert.Equal("1000000", r.ReaderBaudrate);
            Assert.Equal(new[] { "a.bin", "b.vcp" }, r.RecentFileList.Cast<string>());
            Assert.Equal("/some/folder", r.OpenFilePath);
            Assert.False(r.ShowLoggedFrames);
            Assert.False(r.ShowLoggedRawData);
            Assert.True(r.ShowLoggedInfos);
            Assert.Equal(new Size(700, 500), r.FormLogSize);
            Assert.Equal(new Point(1, 2), r.FormLogLocation);
            Assert.True(r.HideEmptyKeyPlaces);
            Assert.Equal(CSettingsBL.EVcpFlasherType.Detailed, CSettingsBL.Instance.VcpFlasherType);
        }

        [Fact]
        public void Settings_BrokenFile_GivesDefaults()
        {
            File.WriteAllText(CSettings.FilePath, "not settings");
            Restart();
            Assert.True(CSettings.Instance.ShowLoggedFrames);
            Assert.Equal(string.Empty, CSettings.Instance.ReaderPort);
        }

        private static string[] Items(ToolStripDropDownItem dropDown)
        {
            return dropDown.DropDownItems.Cast<ToolStripItem>().Where(x => x.Tag != null).Select(x => (string)x.Tag).ToArray();
        }

        [Fact]
        public void RecentFiles_AddMovesToTop_RemoveAndLimit()
        {
            var dropDown = new ToolStripDropDownButton();
            var mru = new CMruManager(dropDown);
            Assert.Empty(mru.RecentFileList);
            Assert.False(dropDown.DropDownItems[0].Enabled);

            mru.AddRecentFile("a");
            mru.AddRecentFile("b");
            mru.AddRecentFile("a");
            Assert.Equal(new[] { "a", "b" }, mru.RecentFileList);
            Assert.Equal(new[] { "a", "b" }, Items(dropDown));

            mru.RemoveRecentFile("a");
            mru.RemoveRecentFile("not there");
            Assert.Equal(new[] { "b" }, mru.RecentFileList);

            for (int i = 0; i < CMruManager.MaxEntries + 3; i++)
            {
                mru.AddRecentFile("f" + i);
            }
            Assert.Equal(CMruManager.MaxEntries, mru.RecentFileList.Length);
            Assert.Equal("f" + (CMruManager.MaxEntries + 2), mru.RecentFileList[0]);
            Assert.DoesNotContain("b", mru.RecentFileList);

            string clicked = null;
            mru.RecentFileClickEvent += x => clicked = x;
            dropDown.DropDownItems[1].PerformClick();
            Assert.Equal(mru.RecentFileList[1], clicked);
        }

        [Fact]
        public void RecentFiles_Load_KeepsOrder_DropsDuplicatesAndEmpty_AndLimits()
        {
            var mru = new CMruManager(new ToolStripDropDownButton());
            mru.LoadRecentFileList(new[] { "x", "", "y", "x" }.Concat(Enumerable.Range(0, 20).Select(i => "z" + i)).ToArray());
            Assert.Equal(new[] { "x", "y" }, mru.RecentFileList.Take(2));
            Assert.Equal(CMruManager.MaxEntries, mru.RecentFileList.Length);
        }
    }
}
