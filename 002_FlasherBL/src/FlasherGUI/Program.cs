using System;
using System.Windows.Forms;
using FlasherGUI.Forms;

namespace FlasherGUI
{
    static class Program
    {
        /// <summary>
        /// Starts Flasher Pro. Arguments: "-developer" keeps the settings button; an existing file
        /// path opens that file.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Loads the stored settings (and with them CSettingsBL) before the main window reads them.
            CSettings settings = CSettings.Instance;
            Application.Run(new FormMain(args));
        }
    }
}
