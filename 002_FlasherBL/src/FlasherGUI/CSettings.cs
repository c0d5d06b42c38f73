using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using FlasherBL;

namespace FlasherGUI
{
    /// <summary>
    /// The user's settings of Flasher Pro, kept in one file under the application data folder and
    /// loaded on first use. The library's CSettingsBL is stored in the same file; loading makes
    /// the stored one the shared CSettingsBL.Instance.
    /// </summary>
    [Serializable]
    public class CSettings
    {
        private static CSettings _instance;

        /// <summary>
        /// The settings file; set it before the first use of Instance to keep the settings elsewhere
        /// (the tests do).
        /// </summary>
        public static string FilePath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZENDENIX Flasher Pro", "settings.bin");

        /// <summary>
        /// Loaded from FilePath on first use. Setting null makes the next use load the file again,
        /// as a restart of the program does.
        /// </summary>
        public static CSettings Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = Load();
                }
                return _instance;
            }
            set { _instance = value; }
        }

        private CSettingsBL _settingsBL;

        // Set from the command line at each start, so it is not stored.
        [NonSerialized]
        private bool _isDeveloper;

        public bool IsDeveloper
        {
            get { return _isDeveloper; }
            set { _isDeveloper = value; }
        }

        // Main window: the designer's size; the location is off screen until a first save, so
        // FormMain centers the window on the first start.
        public Size FormMainSize { get; set; } = new Size(598, 353);
        public Point FormMainLocation { get; set; } = new Point(-32000, -32000);
        public FormWindowState FormMainWindowState { get; set; } = FormWindowState.Normal;

        /// <summary>
        /// Reader kind as CReaderBase.Port has it: 0 = COM, 1 = WinUSB, 2 = FTDI.
        /// </summary>
        public int ComSelected { get; set; }
        public string ReaderPort { get; set; } = string.Empty;
        public string ReaderBaudrate { get; set; } = string.Empty;

        /// <summary>
        /// Null until a first save; FormMain creates it.
        /// </summary>
        public StringCollection RecentFileList { get; set; }

        /// <summary>
        /// Folder the open file dialog starts in.
        /// </summary>
        public string OpenFilePath { get; set; } = string.Empty;

        // Log window: all entry kinds shown at first, as CLogger starts.
        public bool ShowLoggedFrames { get; set; } = true;
        public bool ShowLoggedRawData { get; set; } = true;
        public bool ShowLoggedInfos { get; set; } = true;
        public Size FormLogSize { get; set; } = new Size(640, 400);
        public Point FormLogLocation { get; set; }

        public bool HideEmptyKeyPlaces { get; set; }

        /// <summary>
        /// Writes the settings, with CSettingsBL.Instance, to FilePath.
        /// </summary>
        public void Save()
        {
            _settingsBL = CSettingsBL.Instance;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (FileStream stream = File.Create(FilePath))
            {
                new BinaryFormatter().Serialize(stream, this);
            }
        }

        /// <summary>
        /// Reads FilePath; a missing or unreadable file gives the defaults.
        /// </summary>
        private static CSettings Load()
        {
            CSettings settings = null;
            try
            {
                if (File.Exists(FilePath))
                {
                    using (FileStream stream = File.OpenRead(FilePath))
                    {
                        settings = new BinaryFormatter().Deserialize(stream) as CSettings;
                    }
                }
            }
            catch
            {
                // A file of an older or broken layout is replaced at the next save.
            }
            if (settings == null)
            {
                settings = new CSettings();
            }
            if (settings._settingsBL != null)
            {
                CSettingsBL.Instance = settings._settingsBL;
            }
            return settings;
        }
    }
}
