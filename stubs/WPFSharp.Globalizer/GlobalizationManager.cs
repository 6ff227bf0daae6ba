// Stand-in for WPFSharp.Globalizer (not served): loads every *.xaml resource dictionary of
// Globalization/<culture>/ into the application's merged dictionaries, replacing the former language.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace WPFSharp.Globalizer
{
    public class ResourceDictionaryChangedEventArgs : EventArgs
    {
        public ResourceDictionaryChangedEventArgs(string culture) => Culture = culture;

        public string Culture { get; }
    }

    public class GlobalizationManager
    {
        public const string GlobalizationFolder = "Globalization";

        private readonly Application application;
        private readonly List<ResourceDictionary> loaded = new List<ResourceDictionary>();

        public GlobalizationManager(Application application) => this.application = application;

        public event EventHandler<ResourceDictionaryChangedEventArgs> ResourceDictionaryChangedEvent;

        public static string FolderOf(string culture) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GlobalizationFolder, culture);

        /// <summary>
        /// Replaces the loaded language by the dictionaries of culture. With inForceDefaultLanguage the
        /// default language is loaded beneath it, so keys it lacks fall back; an unknown culture alone
        /// gives the default language.
        /// </summary>
        public void SwitchLanguage(string culture, bool inForceDefaultLanguage = false)
        {
            var cultures = new List<string>();
            if (inForceDefaultLanguage || !Directory.Exists(FolderOf(culture)))
            {
                cultures.Add(GlobalizedApplication.DefaultLanguage);
            }
            if (Directory.Exists(FolderOf(culture)) && !cultures.Contains(culture))
            {
                cultures.Add(culture);
            }

            foreach (var dictionary in loaded)
            {
                application.Resources.MergedDictionaries.Remove(dictionary);
            }
            loaded.Clear();

            foreach (var file in cultures.Where(c => Directory.Exists(FolderOf(c)))
                                         .SelectMany(c => Directory.GetFiles(FolderOf(c), "*.xaml").OrderBy(f => f)))
            {
                using (var stream = File.OpenRead(file))
                {
                    var dictionary = (ResourceDictionary)XamlReader.Load(stream);
                    application.Resources.MergedDictionaries.Add(dictionary);
                    loaded.Add(dictionary);
                }
            }

            var cultureInfo = new CultureInfo(cultures.Last());
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
            ResourceDictionaryChangedEvent?.Invoke(this, new ResourceDictionaryChangedEventArgs(cultures.Last()));
        }
    }
}
