namespace Symelor.Est.Program
{
    class Program
    {
        /// <summary>
        /// Installs the plugin package given as the first argument.
        /// </summary>
        public static void Main(string[] args)
        {
            PluginInstaller.InstallPlugin(args[0]);
        }
    }
}
