using System.IO;
using FlasherGUI;
using Xunit;

namespace Tests.FlasherGUI
{
    /// <summary>
    /// A settings file that cannot be read gives the defaults.
    /// </summary>
    public class SettingsFileTests : GuiTestBase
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
