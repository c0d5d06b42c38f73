namespace FlasherGUI.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Resources.resx (placeholder images under Resources/).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new ResourceManager("FlasherGUI.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        private static Bitmap GetBitmap(string name)
        {
            return (Bitmap)ResourceManager.GetObject(name, Culture);
        }

        internal static Bitmap about { get { return GetBitmap("about"); } }

        internal static Bitmap Settings { get { return GetBitmap("Settings"); } }

        internal static Bitmap keys { get { return GetBitmap("keys"); } }

        internal static Bitmap info { get { return GetBitmap("info"); } }

        internal static Bitmap log { get { return GetBitmap("log"); } }

        internal static Bitmap ZENDENIX_Logo1 { get { return GetBitmap("ZENDENIX_Logo1"); } }

        internal static Bitmap info_bw { get { return GetBitmap("info_bw"); } }
    }
}
