using System.IO;
using FlasherGUI;
using Xunit;

namespace Tests.FlasherGUI
{
    /// <summary>
    /// The parts the jobs rest on: a settings file that cannot be read.
    /// </summary>
    public class BranchTests : GuiTestBase
    {
        [Fact]
        public void Settings_BrokenFile_GivesDefaults()
        {
            File.WriteAllText(CSettings.FilePath, "not settings");
            Restart();
            Assert.True(CSettings.Instance.ShowLoggedFrames);
            Assert.Equal(string.Empty, CSettings.Instance.ReaderPort);
        }
    }
}
