// Stand-in for WPFSharp.Globalizer (not served): the cultures that have a folder under Globalization/.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace WPFSharp.Globalizer
{
    public class AvailableLanguages : List<string>
    {
        private static AvailableLanguages instance;

        private AvailableLanguages()
        {
            var root = GlobalizationManager.FolderOf(string.Empty);
            if (Directory.Exists(root))
            {
                AddRange(Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(x => x));
            }
            CultureInfoMap = this.ToDictionary(x => x, x => new CultureInfo(x).NativeName);
        }

        public static AvailableLanguages Instance => instance ??= new AvailableLanguages();

        /// <summary>Culture name to the language's own name, for choosing a language.</summary>
        public Dictionary<string, string> CultureInfoMap { get; }
    }
}
