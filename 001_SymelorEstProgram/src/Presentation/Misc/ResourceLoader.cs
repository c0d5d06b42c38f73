/*
 * Loads images embedded as manifest resources in this assembly, which the static constructor looks
 * up once.
 */
using System;
using System.Drawing;
using System.Reflection;
using Symelor.Shared.Diagnostics;
using System.Windows;

namespace Symelor.Est.Program.Presentation.Misc
{
    public class ResourceLoader
    {
        static ResourceLoader()
        {
            ExecutingAssembly = Assembly.GetExecutingAssembly();
        }

        private static Assembly ExecutingAssembly { get; set; }

        public static System.Drawing.Image TryLoadImage(string resourcePath)
        {
            try
            {
                // Any failure returns null, including an unknown resource name, whose null stream
                // makes FromStream throw.
                return System.Drawing.Image.FromStream(ExecutingAssembly.GetManifestResourceStream(resourcePath));
            }
            catch (Exception)
            { return null; }
        }
    }
}
