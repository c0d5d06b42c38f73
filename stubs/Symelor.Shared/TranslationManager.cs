// Stand-in for the maker's shared library (Symelor.Shared): replaces its TranslationManager and
// LanguageInfo with the members the Est program calls.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Symelor.Shared.Globalization.Translation.TranslationProviders;

namespace Symelor.Shared.Globalization.Translation
{
    /// <summary>
    /// A language found by the translation provider, e.g. "de".
    /// </summary>
    public class LanguageInfo
    {
        public LanguageInfo(string languageKey)
        {
            LanguageKey = languageKey;
        }

        public string LanguageKey { get; private set; }

        // Lists show the language in its own tongue, e.g. "Deutsch" for "de".
        public override string ToString()
        {
            return CultureInfo.GetCultureInfo(LanguageKey).NativeName;
        }
    }

    public static class TranslationManager
    {
        private static StandardTextTranslationProvider _Provider;
        private static Dictionary<string, string> _Texts = new Dictionary<string, string>();

        public static LanguageInfo CurrentLanguage { get; private set; }

        public static IEnumerable<LanguageInfo> AvailableLanguages
        {
            get { return _Provider == null ? Enumerable.Empty<LanguageInfo>() : _Provider.AvailableLanguages; }
        }

        /// <summary>
        /// Takes the provider of the texts and loads the language of the user interface culture,
        /// else the first one found, until another is loaded.
        /// </summary>
        public static void RegisterTranslationProvider(StandardTextTranslationProvider provider)
        {
            _Provider = provider;
            LanguageInfo language = AvailableLanguages.FirstOrDefault(l => l.LanguageKey == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                                    ?? AvailableLanguages.FirstOrDefault();
            if (language != null)
            {
                LoadLanguage(language.LanguageKey);
            }
        }

        public static void LoadLanguage(string languageKey)
        {
            _Texts = _Provider.ReadTexts(languageKey);
            CurrentLanguage = AvailableLanguages.First(l => l.LanguageKey == languageKey);
        }

        /// <summary>
        /// Gives the text of the key in the loaded language, null when it has none. Arguments, if
        /// any, fill the text's format slots.
        /// </summary>
        public static string Translate(string key, params object[] args)
        {
            string text;
            if (!_Texts.TryGetValue(key, out text))
            {
                return null;
            }
            return args.Length > 0 ? string.Format(text, args) : text;
        }
    }
}
