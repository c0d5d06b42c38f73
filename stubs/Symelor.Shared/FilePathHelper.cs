// Stand-in for the maker's shared library (Symelor.Shared): replaces its FilePathHelper with the
// two members the Est program calls.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Symelor.Shared.Common
{
    public static class FilePathHelper
    {
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetUniversalName(string lpLocalPath, int dwInfoLevel, IntPtr lpBuffer, ref int lpBufferSize);

        /// <summary>
        /// Gives the UNC name of a path on a mapped network drive, e.g. "Z:\a.kstp" becomes
        /// "\\server\share\a.kstp". Any other path, or a system without mpr.dll, keeps the path.
        /// </summary>
        public static string GetUniversalName(string path)
        {
            int size = 2048;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                // Info level 1 (UNIVERSAL_NAME_INFO): the buffer starts with a pointer to the name.
                if (WNetGetUniversalName(path, 1, buffer, ref size) == 0)
                {
                    return Marshal.PtrToStringUni(Marshal.ReadIntPtr(buffer));
                }
            }
            catch (DllNotFoundException)
            { }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return path;
        }

        /// <summary>
        /// Tells whether the current Windows user holds all the given rights on the file: the
        /// rights allowed to the user or one of the user's groups, less those denied to them.
        /// </summary>
        public static bool GetPermission(FileSystemRights rights, string path)
        {
            WindowsIdentity user = WindowsIdentity.GetCurrent();
            FileSystemRights allowed = 0;
            FileSystemRights denied = 0;
            foreach (FileSystemAccessRule rule in File.GetAccessControl(path).GetAccessRules(true, true, typeof(SecurityIdentifier)))
            {
                if (rule.IdentityReference.Equals(user.User) || user.Groups.Contains(rule.IdentityReference))
                {
                    if (rule.AccessControlType == AccessControlType.Deny)
                        denied |= rule.FileSystemRights;
                    else
                        allowed |= rule.FileSystemRights;
                }
            }
            return (allowed & ~denied & rights) == rights;
        }
    }
}
