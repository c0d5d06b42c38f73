using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Symelor.Shared.Globalization.Translation;
using Symelor.Shared.Diagnostics;
using Symelor.Shared.Components.TaskPerformer;
using Symelor.Shared.Components.TaskPerformer.Controller;
using Symelor.Shared.Globalization.Translation.TranslationProviders;
using Symelor.Est.Program.Configuration.User;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Symelor.Shared.Wpf.Extensions;

namespace Symelor.Est.Program
{
    /// <summary>
    /// Interaction logic for EstMainWindow.xaml
    /// </summary>
    public partial class EstMainWindow
    {
        private const string VersionAddOn = "";
        private readonly DateTime VersionDate = new DateTime(2026, 1, 19);

        private bool IsInitializing { get; set; }

        public string Version
        {
            // Format slots are {0} major, {1} minor, {2} build, {3} VersionAddOn and {4}
            // VersionDate as a short date. A missing translation gives an empty string.
            get { return string.Format(TranslationManager.Translate("VersionString") ?? string.Empty, Assembly.GetExecutingAssembly().GetName().Version.Major, Assembly.GetExecutingAssembly().GetName().Version.Minor, Assembly.GetExecutingAssembly().GetName().Version.Build, VersionAddOn, string.Format("{0:d}", VersionDate)); }
        }

        public System.ComponentModel.ICollectionView AvailableLanguages { get; private set; }

        public EstMainWindow()
        {
            // Set before InitializeComponent creates the task list control, so the controller is
            // initialised in OnApplyTemplate, where loading errors are caught.
            TaskController.AutomaticallyDoFirstInitialisation = false;
            InitializeComponent();


            AvailableLanguages = new ListCollectionView((TranslationManager.AvailableLanguages.ToList()));

            // Preselects the loaded language before the change handlers are attached. This
            // selection therefore neither saves user settings nor reloads the language.
            LanguageInfo currentLanguage = TranslationManager.CurrentLanguage;
            if (currentLanguage != null)
                foreach (LanguageInfo lngInfo in AvailableLanguages)
                    if (lngInfo != null && lngInfo.LanguageKey.Equals(currentLanguage.LanguageKey))
                        AvailableLanguages.MoveCurrentTo(lngInfo);

            DataContext = this;
            AvailableLanguages.CurrentChanging += OnCurrentLanguageChanging;
            AvailableLanguages.CurrentChanged += OnCurrentLanguageChanged;

        }

        /// <summary>
        /// Called when [current language changing].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.CurrentChangingEventArgs"/> instance containing the event data.</param>
        private void OnCurrentLanguageChanging(object sender, System.ComponentModel.CurrentChangingEventArgs e)
        {
            // A change that starts from no current item (position -1) counts as initialisation,
            // and OnCurrentLanguageChanged ignores it.
            IsInitializing = (AvailableLanguages.CurrentPosition < 0);
        }

        /// <summary>
        /// Called when [current language changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnCurrentLanguageChanged(object sender, EventArgs e)
        {
            if (IsInitializing)
                return;

            string lngKey = ((LanguageInfo)AvailableLanguages.CurrentItem).LanguageKey;

            // Saving here means the choice is also used at the next start, unless "-lng" is given.
            UserSettings userSettings = new UserSettings() { LanguageKey = lngKey };
            userSettings.Save();

            TranslationManager.LoadLanguage(lngKey);
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Window.Closing" /> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.ComponentModel.CancelEventArgs" /> that contains the event data.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Tasks are cleaned up and the controller disposed before the Closing event reaches
            // its handlers.
            TaskController.Instance.CleanUpTasks();
            TaskController.Instance.Dispose();
            base.OnClosing(e);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            try
            {
                TaskController.Instance.InitializeTaskController();
            }
            catch (PluginsLoadingException plEx)
            {
                // The message box is queued with BeginInvoke, so it appears after the current
                // template pass, owned by this window.
                this.Dispatcher.BeginInvoke(new MethodInvoker(
                                                () =>
                                                {
                                                    string plugins = string.Empty;
                                                    foreach (string plugin in plEx.Plugins)
                                                    {
                                                        // Each name gets a leading newline, e.g. {"A","B"}
                                                        // gives "\nA\nB".
                                                        plugins = plugins + "\n" + plugin;
                                                    }

                                                    this.InvokeWpf(f => System.Windows.MessageBox.Show(this, TranslationManager.Translate("LoadingPluginsDetailedErrorText", plugins), TranslationManager.Translate("LoadingPluginsErrorTitle"), MessageBoxButton.OK));
                                                }));
            }
            catch (Exception)
            {
                this.Dispatcher.BeginInvoke(new MethodInvoker(
                                                () =>
                                                {
                                                    this.InvokeWpf(f => System.Windows.MessageBox.Show(this, TranslationManager.Translate("LoadingPluginsErrorText"), TranslationManager.Translate("LoadingPluginsErrorTitle"), MessageBoxButton.OK));
                                                }));
            }

            // Runs whether or not initialisation failed.
            PluginListBox.LoadTasks();
        }

        /// <summary>
        /// Called when [edit application config button clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnEditAppConfigButtonClicked(object sender, RoutedEventArgs e)
        {
            string appConfigPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\AppConfiguration.xml";
            var startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.FileName = "notepad.exe";
            startInfo.Arguments = ("\"" + appConfigPath + "\"");

            // Notepad is started elevated only when the current user lacks Modify rights on the
            // file.
            if (!Shared.Common.FilePathHelper.GetPermission(System.Security.AccessControl.FileSystemRights.Modify, appConfigPath))
            {
                startInfo.Verb = "runas";
            }

            using (var process = new System.Diagnostics.Process { StartInfo = startInfo })
            {
                try
                {
                    process.Start();
                }
                // 1223 (ERROR_CANCELLED): the elevation prompt was declined, so nothing was edited.
                catch (System.ComponentModel.Win32Exception ex) when (ex.NativeErrorCode == 1223)
                {
                    return;
                }

                // Blocks this window until Notepad closes, then asks for a restart.
                process.WaitForExit();
            }
            System.Windows.MessageBox.Show(this, TranslationManager.Translate("RestartApplicationText"), TranslationManager.Translate("RestartApplicationTitle"), MessageBoxButton.OK);
        }
    }
}
