using System.Configuration;

namespace Symelor.Est.Program.Configuration.User
{
    /// <summary>
    /// Userdefined settings
    /// </summary>
    public class UserSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Gets or sets the language key.
        /// </summary>
        /// <value>
        /// The language key.
        /// </value>
        [UserScopedSetting]
        public string LanguageKey
        {
            // User scoped, so each Windows user keeps a separate value, written by Save. It stays
            // null until a value is saved, as no default is declared.
            get { return ((string)(this["LanguageKey"])); }
            set { this["LanguageKey"] = value; }
        }
    }
}
