/*
 * Starts the WPF application: it logs unhandled dispatcher exceptions, registers a file-based
 * translation provider, picks the UI language from a -lng command-line pair or else from the saved
 * user setting, offers to install a plugin passed as the first starting parameter, and only then
 * creates and shows the main window. StartingParameter must be set before Run, while Activate and
 * HandleParameter serve later launches; HandleParameter does nothing until OnStartup has created
 * the main window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Globalization.Translation.TranslationProviders;
using Symelor.Est.Program.Configuration.User;
using System.Reflection;
using Symelor.Shared.Diagnostics;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Threading;

namespace Symelor.Est.Program
{
    public class EstApplication : Application
    {
        private EstMainWindow _EstMainWindow;

        /// <summary>
        /// Gets or sets the starting parameter.
        /// </summary>
        /// <value>
        /// The starting parameter.
        /// </value>
        public ReadOnlyCollection<string> StartingParameter { get; set; }

        /// <summary>
        /// Activates this instance.
        /// </summary>
        public void Activate()
        {
            // Restore a minimized window first, since Activate alone brings it to the front but
            // leaves it minimized.
            if (MainWindow.WindowState == WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Normal;
            }
            MainWindow.Activate();
        }

        /// <summary>
        /// Handles the parameter.
        /// </summary>
        /// <param name="commandParameter">The command parameter.</param>
        public void HandleParameter(ReadOnlyCollection<string> commandParameter)
        {
            // _EstMainWindow is only set at the end of OnStartup, so parameters arriving earlier
            // are ignored. Only the first parameter is examined, and a matching file only shows a
            // translated notice; nothing is installed here.
            if (_EstMainWindow != null && commandParameter != null && commandParameter.Count > 0)
            {
                string parameter = commandParameter[0];
                if (!string.IsNullOrWhiteSpace(parameter) && parameter.ToLower().EndsWith(".kstp"))
                {
                    MessageBox.Show(
                            TranslationManager.Translate("InstallPluginExitText"),
                            TranslationManager.Translate("InstallPluginExitTitle"),
                            MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Application.Startup" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.StartupEventArgs" /> that contains the event data.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Both handlers only log when the logger is on; neither sets e.Handled, so the
            // exception still goes on unhandled after logging.
            Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
            this.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(this.App_DispatcherUnhandledException);

            // Register the translation provider for the language files
            TranslationManager.RegisterTranslationProvider(
                new StandardTextTranslationProvider(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Languages"));

            // Check for Language settings from the command line
            int index = 0;
            // Set when a -lng pair names an available language, so the saved user setting does not
            // override the command line.
            bool cancelUserLanguage = false;
            if (e.Args != null)
            {
                foreach (string arg in e.Args)
                {
                    // The length test makes sure a value follows the flag: with args {"-lng",
                    // "de"} at index 0, Length 2 >= 0 + 2 and "de" is read, while a trailing
                    // "-lng" alone is skipped. If several pairs match, the last one loaded stays
                    // active.
                    if (arg.StartsWith("-lng", StringComparison.InvariantCultureIgnoreCase) && e.Args.Length >= index + 2)
                    {
                        string languageShortcut = e.Args[index + 1];
                        foreach (LanguageInfo languageInfo in TranslationManager.AvailableLanguages)
                        {
                            // Keys are compared without case, but LoadLanguage gets the key as it
                            // is listed among the available languages.
                            if (string.Compare(languageShortcut, languageInfo.LanguageKey, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                TranslationManager.LoadLanguage(languageInfo.LanguageKey);
                                cancelUserLanguage = true;
                            }
                        }
                    }
                    index++;
                }
            }

            if (!cancelUserLanguage)
            {
                // Check for User Settings
                UserSettings settings = new UserSettings();
                // The saved key must match an available key exactly, with case, unlike the command
                // line; an empty or unknown key keeps the translation manager's current language.
                string lngKey = settings.LanguageKey;
                if (!string.IsNullOrEmpty(lngKey))
                {
                    foreach (LanguageInfo languageInfo in TranslationManager.AvailableLanguages)
                    {
                        if (languageInfo.LanguageKey == lngKey)
                        {
                            TranslationManager.LoadLanguage(lngKey);
                        }

                    }
                }
            }

            if (this.StartingParameter != null && this.StartingParameter.Count > 0)
            {
                string parameter = this.StartingParameter[0];
                if (!string.IsNullOrWhiteSpace(parameter) && parameter.ToLower().EndsWith(".kstp"))
                {
                    // Runs before the main window exists, so an installed plugin is already in the
                    // Plugins folder when the window's template initializes the task controller
                    // and loads the task list.
                    HandlePlugin(parameter);
                }
            }

            // create the Application's main window
            _EstMainWindow = new EstMainWindow();
            _EstMainWindow.Show();
        }

        private void HandlePlugin(string fileName)
        {
            if (MessageBox.Show(
                TranslationManager.Translate("InstallPluginQuestionText"),
                TranslationManager.Translate("InstallPluginQuestionTitle"),
                MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                try
                {
                    PluginInstaller.InstallPlugin(fileName);
                }
                catch (UnauthorizedAccessException)
                {
                    // The in-process install lacked write access, so the same file is handed to
                    // the installer executable in this assembly's folder, started elevated through
                    // the runas verb. Embedded quotes are stripped so the wrapped path stays a
                    // single argument.
                    var startInfo = new ProcessStartInfo();
                    startInfo.FileName = "Symelor.Est.PluginInstaller.exe";
                    startInfo.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    startInfo.Arguments = ("\"" + fileName.Replace("\"", string.Empty) + "\"");
                    startInfo.Verb = "runas";

                    using (var process = new Process { StartInfo = startInfo })
                    {
                        try
                        {
                            process.Start();
                        }
                        // 1223 (ERROR_CANCELLED): the elevation prompt was declined, so the plugin
                        // stays uninstalled and the main window still opens.
                        catch (System.ComponentModel.Win32Exception ex) when (ex.NativeErrorCode == 1223)
                        {
                            return;
                        }
                        // Startup blocks until the installer exits, so the main window created
                        // afterwards sees the installed plugin.
                        process.WaitForExit();
                    }
                }

            }
        }

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (Logger.IsOn)
            {
                Logger.LogCatch(MethodBase.GetCurrentMethod(), e.Exception);
            }
        }
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (Logger.IsOn)
            {
                Logger.LogCatch(MethodBase.GetCurrentMethod(), e.Exception);
            }
        }
    }
}
