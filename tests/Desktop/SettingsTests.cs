/*
 * Checks the settings page's effects through SettingsService, UnitService and the language
 * dictionaries. Changing the language and unit system on the session user's settings and saving
 * them must persist both, and must switch conversions and unit labels. Every offered language must
 * define the same keys as English, including keys the program builds from enum names. The latest
 * version the web API reports must equal its setup version, and the program's assemblies must
 * share one version.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Branelia.DiagnosticTool.Desktop;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.HIP.Enums;
using Branelia.DiagnosticTool.Stubs;
using WPFSharp.Globalizer;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Desktop
{
    /// <summary>
    /// The settings page's choices as its view model saves them, the units they switch, the texts of
    /// each language offered, and the version the new version notice compares with.
    /// </summary>
    [Collection(TestDataFolder.Collection)]
    public class SettingsTests
    {
        [Fact]
        public void LanguageAndUnitSystemAreSavedAndSwitchTheUnits()
        {
            using (new TestDataFolder())
            {
                var settingsService = new SettingsService(new DatabaseHelper());
                var sessionData = new SessionData();
                sessionData.GlobalSettings = settingsService.GetGlobalSettings();
                new UserService(new DatabaseHelper(), settingsService, sessionData, null).LoginDefaultUser();
                var unitService = new UnitService(sessionData);
                // With the default metric settings the conversions are identity: 100 bar stays
                // 100, and 20 °C stays 20.
                Assert.Equal(100, unitService.ConvertPressureFromBar(100), 3);
                Assert.Equal(20, unitService.ConvertTemperatureFromDegreesCelsius(20), 3);

                // As SettingsViewModel.SelectedLanguage and SelectedSystem do.
                sessionData.User.Settings.Language = "de-DE";
                unitService.Type = UnitType.Imperial;
                settingsService.SaveSettings(sessionData.User.Settings);

                // Setting UnitService.Type changes the session user's settings, since the saved
                // row reads Imperial though only Language was set on them directly.
                var saved = settingsService.GetSettingsById(sessionData.User.SettingsId);
                Assert.Equal("de-DE", saved.Language);
                Assert.Equal(UnitType.Imperial, saved.UnitType);
                // In Imperial units, 100 bar times 14.50377 psi per bar gives 1450.377, and 20 °C
                // times 9/5 plus 32 gives 68 °F.
                Assert.Equal(1450.377, unitService.ConvertPressureFromBar(100), 3);
                Assert.Equal(68, unitService.ConvertTemperatureFromDegreesCelsius(20), 3);
                Assert.Equal("PSI", unitService.PressureType);
                Assert.Equal("°F", unitService.TemperatureType);
            }
        }

        [Fact]
        public void EveryLanguageHoldsEveryText()
        {
            var languages = AvailableLanguages.Instance;
            Assert.True(languages.Count >= 2);
            // For each culture, collects the x:Key of every top-level element in every .xaml file
            // in its folder.
            var keys = languages.ToDictionary(culture => culture, culture => Directory.GetFiles(GlobalizationManager.FolderOf(culture), "*.xaml")
                .SelectMany(file => XDocument.Load(file).Root.Elements())
                .Select(e => (string)e.Attribute(XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml") + "Key")).ToList());

            var english = keys[GlobalizedApplication.DefaultLanguage];
            // These are keys the program composes from enum names at run time: a description and a
            // solution per tool error except the count member, one per system state, one per
            // gauge, and the DiagnosticError names themselves.
            var built = Enum.GetNames(typeof(ToolErrorType)).Where(n => n != nameof(ToolErrorType.ESC_numErrorCodes))
                    .SelectMany(n => new[] { $"ToolErrorType_{n}_Description", $"ToolErrorType_{n}_Solution" })
                .Concat(Enum.GetNames(typeof(ToolSystemState)).Select(n => $"ToolSystemState.{n}"))
                .Concat(Enum.GetNames(typeof(GaugeType)).Select(n => $"DashboardInstructions{n}"))
                .Concat(Enum.GetNames(typeof(DiagnosticError)));
            Assert.Empty(built.Except(english));
            // Sorted lists are compared, so each language must have exactly English's keys, with
            // the same counts of any duplicates.
            Assert.All(keys.Values, language => Assert.Equal(english.OrderBy(k => k), language.OrderBy(k => k)));
        }

        [Fact]
        public async Task LatestVersionNumberIsTheWebApisSetupVersion()
        {
            using (var webApi = new WebApiStandIn("webapi-data.json"))
            {
                webApi.Start();
                AppSettings.ApiBaseAddress = webApi.BaseUrl;
                using (var apiService = new ApiService(new SessionData()))
                {
                    Assert.Equal(webApi.Data.LatestSetupVersion, await apiService.GetLatestVersionNumber());
                    // The program's own version, which the notice compares it with, is the one its parts carry.
                    Assert.Equal(typeof(Branelia.DiagnosticTool.Bootloader.BootloaderService).Assembly.GetName().Version, typeof(App).Assembly.GetName().Version);
                }
            }
        }
    }
}
