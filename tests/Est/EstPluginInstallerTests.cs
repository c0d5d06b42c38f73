/*
 * Checks the plug-in installer end to end: each test gets a fresh temporary folder holding the
 * exe, Symelor.Shared.dll and an empty Plugins folder. The test builds a .kstp zip package from
 * name and text pairs and runs the installer on it under Mono. Install asserts exit code 0 before
 * the test looks at what landed in Plugins. Dispose deletes the whole folder afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace Tests.Est
{
    /// <summary>
    /// Runs Symelor.Est.PluginInstaller.exe under Mono from a copy in a temporary folder, as it
    /// installs into the Plugins folder beside itself.
    /// </summary>
    public class EstPluginInstallerTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes. xUnit makes a new instance for each
        /// test, so every test works in a folder of its own.
        /// </summary>
        private readonly string _Dir = Path.Combine(Path.GetTempPath(), "EstInstaller" + Guid.NewGuid().ToString("N"));

        private string Plugins => Path.Combine(_Dir, "Plugins");

        public EstPluginInstallerTests()
        {
            // The installed program ships its Plugins folder beside the exe.
            Directory.CreateDirectory(Plugins);
            // Both files are taken from the test's own output folder, so they must be built beside
            // the test assembly.
            foreach (string file in new[] { "Symelor.Est.PluginInstaller.exe", "Symelor.Shared.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(_Dir, file));
        }

        public void Dispose() => Directory.Delete(_Dir, true);

        // Without entries no package is written, so the installer is given a missing one.
        private void Install(params (string Name, string Text)[] entries)
        {
            string package = Path.Combine(_Dir, "test.kstp");
            if (entries.Length > 0)
                using (ZipArchive zip = new ZipArchive(File.Create(package), ZipArchiveMode.Create))
                    foreach (var entry in entries)
                        using (Stream stream = zip.CreateEntry(entry.Name).Open())
                            stream.Write(Encoding.UTF8.GetBytes(entry.Text), 0, Encoding.UTF8.GetByteCount(entry.Text));

            // The quotes keep a temporary path with spaces as one argument. The working directory
            // lets the bare exe name resolve.
            var startInfo = new ProcessStartInfo("mono", "Symelor.Est.PluginInstaller.exe \"" + package + "\"") { WorkingDirectory = _Dir, UseShellExecute = false };
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
                // Every call, including the one with a missing package, expects exit code 0.
                Assert.Equal(0, process.ExitCode);
            }
        }

        [Fact]
        public void InstallsIntoPluginsAndSkipsEntriesOutside()
        {
            // If written, "../x" would land in _Dir as x, which the last assertion rules out.
            Install(("a.dll", "A"), ("sub/b.txt", "B"), ("../x", "X"));

            Assert.Equal("A", File.ReadAllText(Path.Combine(Plugins, "a.dll")));
            Assert.Equal("B", File.ReadAllText(Path.Combine(Plugins, "sub", "b.txt")));
            Assert.False(File.Exists(Path.Combine(_Dir, "x")));
        }

        [Fact]
        public void ZeroLengthFolderEntryEmptiesAnExistingFolderOnce()
        {
            Directory.CreateDirectory(Path.Combine(Plugins, "sub"));
            Directory.CreateDirectory(Path.Combine(Plugins, "other"));
            File.WriteAllText(Path.Combine(Plugins, "sub", "old"), "O");
            File.WriteAllText(Path.Combine(Plugins, "other", "old"), "O");

            // The expected result is that sub's old file is gone, the new file written after
            // "sub/" remains, and other's old file stays.
            Install(("sub/", ""), ("sub/new", "N"), ("other/", ""));

            Assert.False(File.Exists(Path.Combine(Plugins, "sub", "old")));
            Assert.Equal("N", File.ReadAllText(Path.Combine(Plugins, "sub", "new")));
            Assert.True(File.Exists(Path.Combine(Plugins, "other", "old")));
        }

        [Fact]
        public void MissingPackageDoesNothing()
        {
            Install();

            // Plugins exists from the constructor, so an empty listing means the installer wrote
            // nothing.
            Assert.Empty(Directory.GetFileSystemEntries(Plugins));
        }
    }
}
