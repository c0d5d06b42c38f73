/*
 * Unpacks a plugin archive into the Plugins folder next to the entry assembly. Each entry is
 * checked with IsInsideFolder and skipped if it or its directory resolves outside that folder;
 * directories are created as needed and files are written over any existing ones. A missing
 * archive file makes the call do nothing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Symelor.Shared.Components.TaskPerformer;
using Symelor.Shared.Components.TaskPerformer.Controller;
using Symelor.Shared.Common;

namespace Symelor.Est.Program
{
    public static class PluginInstaller
    {
        /// <summary>
        /// Installs the plugin.
        /// </summary>
        /// <param name="pluginFileName">Name of the plugin file.</param>
        public static void InstallPlugin(string pluginFileName)
        {
            pluginFileName = FilePathHelper.GetUniversalName(pluginFileName);
            if (File.Exists(pluginFileName))
            {
                // desPath ends in a separator, so entry names are appended to it directly.
                string desPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + Path.DirectorySeparatorChar + "Plugins" + Path.DirectorySeparatorChar;
                using (ZipArchive pluginFile = new ZipArchive(File.OpenRead(pluginFileName)))
                {
                    bool firstTime = true;

                    foreach (ZipArchiveEntry fileEntry in pluginFile.Entries)
                    {
                        string path = Path.GetDirectoryName(fileEntry.FullName);
                        string file = Path.GetFileName(fileEntry.FullName);

                        // Both the full entry path and its directory part are checked; an entry
                        // such as "../x.dll" resolves above Plugins and is skipped.
                        if (!IsInsideFolder(desPath, desPath + fileEntry.FullName)
                            || (path.Length > 0 && !IsInsideFolder(desPath, desPath + path)))
                        {
                            continue;
                        }

                        if (path.Length > 0)
                        {
                            // Only the first zero-length entry that lies in an existing subfolder,
                            // such as the directory entry "MyPlugin/", deletes that subfolder
                            // recursively, so leftover files in it are removed once before
                            // extraction continues.
                            if (firstTime && fileEntry.Length == 0 && Directory.Exists(desPath + path))
                            {
                                firstTime = false;
                                Directory.Delete(desPath + path, true);
                            }

                            Directory.CreateDirectory(desPath + path);
                        }

                        // Directory entries end in a separator and yield an empty file name, so no
                        // file is written for them.
                        if (file != string.Empty)
                        {
                            using (FileStream fileStream = File.Create(desPath + fileEntry.FullName))
                            {
                                // The buffer is sized to the entry's uncompressed length; a
                                // zero-length entry gives an empty buffer, Read returns 0 at once
                                // and an empty file is created.
                                int length = (int)fileEntry.Length;
                                byte[] bytes = new byte[length];
                                using (Stream stream = fileEntry.Open())
                                {
                                    while (true)
                                    {
                                        length = stream.Read(bytes, 0, bytes.Length);
                                        if (length > 0)
                                        {
                                            fileStream.Write(bytes, 0, length);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder);
            // The trailing separator keeps a sibling such as Plugins2 from passing the prefix test
            // for Plugins; the comparison ignores case.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
