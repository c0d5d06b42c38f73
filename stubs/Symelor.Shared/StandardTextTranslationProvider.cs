// Stand-in for the maker's shared library (Symelor.Shared): replaces its
// StandardTextTranslationProvider, which reads the Languages files.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Symelor.Shared.Globalization.Translation.TranslationProviders
{
    /// <summary>
    /// Reads one text file per language from a folder, named after the language key (de.txt), one
    /// "Key=Text" line per text.
    /// </summary>
    public class StandardTextTranslationProvider
    {
        private readonly string _Folder;

        public StandardTextTranslationProvider(string folder)
        {
            _Folder = folder;
            AvailableLanguages = Directory.GetFiles(folder, "*.txt")
                .Select(file => new LanguageInfo(Path.GetFileNameWithoutExtension(file)))
                .ToList();
        }

        public IList<LanguageInfo> AvailableLanguages { get; private set; }

        public Dictionary<string, string> ReadTexts(string languageKey)
        {
            return File.ReadAllLines(Path.Combine(_Folder, languageKey + ".txt"))
                .Where(line => line.Contains("="))
                .ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1));
        }
    }
}
