/*
 * Exercises the desktop's HIP and tool-check result path without a window. A definition is read
 * from Inspection/Data/Definition.xml and mapped by the program's AutoMapper registration into the
 * observables the view models use, then answered in code. It is mapped again to HIPResult,
 * OpenAndCloseTime or ToolCheckEntry and stored through HIPService or ToolCheckService. Each
 * stored row is read back with a new SDTContext inside a TestDataFolder. Other tests cover the PDF
 * certificate text, the latest expiration date query, the mapping error for an unanswered
 * inspection, and what the selector and the diagnostic inspections do with empty article types and
 * an early abort.
 */
using System;
using System.IO;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using AutoMapper;
using AutoMapper.Configuration;
using Branelia.DiagnosticTool.Desktop.DataAccess;
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;
using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.Messages.HIP;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Desktop.ViewModels.HIP;
using Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck;
using Branelia.DiagnosticTool.HIP.HDQModels;
using Branelia.DiagnosticTool.HIP.HIPModels;
using Branelia.DiagnosticTool.HIP.Model;
using Branelia.DiagnosticTool.Tests.Desktop;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using WPFSharp.Globalizer;
using Xunit;

namespace Branelia.DiagnosticTool.Tests.Inspection
{
    /// <summary>
    /// A HIP inspection and a tool check from a definition the test gives (the definitions list itself
    /// is found through hidden strings and stays empty), through the program's AutoMapper registration
    /// and the services that store the results, as the selectors and main view models call them.
    /// </summary>
    [Collection(TestDataFolder.Collection)]
    public class InspectionResultTests
    {
        /// <summary>
        /// The offset is zero, so UtcDateTime keeps the same clock time, and stored dates compare
        /// directly with TestDate.UtcDateTime.
        /// </summary>
        private static readonly DateTimeOffset TestDate = new DateTimeOffset(2026, 12, 1, 9, 0, 0, TimeSpan.Zero);

        private readonly IMapper mapper;
        /// <summary>
        /// Supplies DefaultUserId and the user that results are stored for and named after.
        /// </summary>
        private readonly SessionData sessionData = new SessionData();

        public InspectionResultTests()
        {
            var configuration = new MapperConfigurationExpression();
            AutoMapperRegistrar.Register(configuration);
            // The mapper is built from the program's own registrar, so mapping rules and failures
            // are the same as in the program.
            mapper = new MapperConfiguration(configuration).CreateMapper();
            // The user's Id is DefaultUserId, which the stored HIP's UserId is checked against
            // below.
            sessionData.User = new User { Id = sessionData.DefaultUserId, Name = "Engineer", Settings = new Settings() };
            // The diagnostic inspections take the unit service from the container when they are made.
            if (!SimpleIoc.Default.IsRegistered<UnitService>())
            {
                // SimpleIoc.Default lives for the whole process, so the registration made by the
                // first test instance serves the later ones.
                SimpleIoc.Default.Register(() => new UnitService(new SessionData { User = sessionData.User }));
            }
        }

        /// <summary>The definition, deserialised as HIPDefinitionProvider does.</summary>
        private static ConfigurationModel Definition()
        {
            // The path is resolved from the assembly's base directory, so Definition.xml has to be
            // copied next to the test binaries.
            using (var reader = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Inspection", "Data", "Definition.xml")))
            {
                return (ConfigurationModel)new XmlSerializer(typeof(ConfigurationModel)).Deserialize(reader);
            }
        }

        /// <summary>
        /// The selection as HIPDefinitionSelectorViewModel.Start makes it and HIPMainViewModel.Initialize
        /// completes it, every inspection answered.
        /// </summary>
        private HIPConfigurationObservable AnsweredHIP(string articleType, DateTimeOffset validateDate)
        {
            var definition = Definition();
            // The mapping turns the definition's sections and questions into the observable's
            // sections and inspections.
            var configuration = mapper.Map<HIPConfigurationObservable>(definition);
            configuration.ArticleType = articleType;
            // The article number always comes from the first article type, whatever articleType
            // name is passed.
            configuration.ArticleNumber = definition.ArticleTypes[0].ArticleNumbers[0];
            configuration.SerialNumber = "SN-0001234";
            // The finalise section goes last; the loop below answers only HIPMainSectionObservable
            // sections.
            configuration.Sections.Add(new HIPFinaliseSectionObservable());
            configuration.ValidateDate = validateDate;
            // The expiration is the validate date plus ExpirationAfterMonths. The expiration-date
            // test expects TestDate plus 12 months, so the definition must give 12.
            configuration.ExpirationDate = validateDate.AddMonths(configuration.ExpirationAfterMonths);
            configuration.Engineer = sessionData.User.Name;
            foreach (var inspection in configuration.Sections.OfType<HIPMainSectionObservable>().SelectMany(s => s.Inspections))
            {
                // Passed can be null, which means unanswered. Setting every one to true lets the
                // mapping to HIPResult succeed.
                inspection.Passed = true;
            }
            return configuration;
        }

        [Fact]
        public async Task FinalisedHIPIsStoredForTheUserWithItsCertificate()
        {
            using (new TestDataFolder())
            {
                // The PDF texts come from the application's resources, so the word "Failed" below
                // depends on these being loaded.
                UseEnglishTexts();
                var hipService = new HIPService(mapper, sessionData, null);
                var configuration = AnsweredHIP("C1-Standard", TestDate);
                // Failing one inspection turns the result, and with it the file name, into a
                // failure.
                configuration.Sections.OfType<HIPMainSectionObservable>().Last().Inspections[0].Passed = false;
                // As HIPMainViewModel's finalise does.
                var result = mapper.Map<HIPResult>(configuration);
                // Passed is true only when every inspection passed. With one set false here, it is
                // false.
                result.Passed = result.Inspections.All(x => x.Passed);
                // The call sets result.Pdf and result.PdfName and returns the path of the written
                // file, as the assertions below show.
                var path = new PdfService(sessionData).ExportToPdfAndSetResult(result);

                await hipService.AddHIP(result);

                // The name carries the model, the serial number and FAILED because result.Passed
                // is false.
                Assert.Equal("PDF_Cutter_C1_SN-0001234_FAILED.pdf", result.PdfName);
                Assert.Equal(result.Pdf, File.ReadAllBytes(path));
                var text = TextOf(result.Pdf);
                Assert.Contains("SN-0001234", text);
                Assert.Contains("Failed", text);
                // The exported file is deleted while still inside the TestDataFolder block.
                File.Delete(path);
                using (var context = new SDTContext())
                {
                    // Single also checks that AddHIP stored exactly one row.
                    var entry = context.HIPs.Single();
                    Assert.Equal(sessionData.DefaultUserId, entry.UserId);
                    Assert.Equal("Cutter C1", entry.Model);
                    Assert.Equal("C1-Standard", entry.ArticleType);
                    Assert.Equal(TestDate.UtcDateTime, entry.ValidateDate);
                    // A newly added entry has no SentDate.
                    Assert.Null(entry.SentDate);
                    // The Json column holds the whole HIPResult, PDF bytes included.
                    var stored = JsonConvert.DeserializeObject<HIPResult>(entry.Json);
                    Assert.Equal(result.Pdf, stored.Pdf);
                    Assert.False(stored.Passed);
                    // Stored inspections keep the definition's order. The failed one stays in the
                    // list and only clears Passed.
                    Assert.Equal(new[] { "1.1", "1.2", "2.1" }, stored.Inspections.Select(x => x.QuestionReference));
                    Assert.Equal(new[] { "S:1", "S:1", "S:2" }, stored.Inspections.Select(x => x.SectionReference));
                }
            }
        }

        /// <summary>The text the pages of a PDF draw.</summary>
        private static string TextOf(byte[] pdf)
        {
            // Import mode is enough here, because the pages are only read.
            using (var document = PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Import))
            {
                // Each page's raw content stream is decoded as Windows-1252 and the results are
                // joined. This finds plain ASCII words drawn as text operands, and nothing laid
                // out in other ways.
                return string.Concat(document.Pages.Cast<PdfPage>().Select(page => Encoding.GetEncoding(1252).GetString(page.Contents.CreateSingleContent().Stream.UnfilteredValue)));
            }
        }

        /// <summary>
        /// The program's English texts in the application's resources, where the Globalizer puts them at
        /// the start (WPF's XAML reader is not here); the application is the WPF types stand-in's.
        /// </summary>
        private static void UseEnglishTexts()
        {
            // The cast goes through object because, at compile time, GlobalizedApplication's base
            // and the System.Windows.Application used here are different types. At run time
            // WpfTypesResolver makes PresentationFramework load the assembly that defines
            // System.Windows.Window.
            var application = (System.Windows.Application)(object)(GlobalizedApplication.Instance ?? new GlobalizedApplication());
            // Each child element of the default language's Texts.xaml becomes one string resource.
            foreach (var text in XDocument.Load(Path.Combine(GlobalizationManager.FolderOf(GlobalizedApplication.DefaultLanguage), "Texts.xaml")).Root.Elements())
            {
                // The resource key is the element's x:Key attribute in the XAML namespace, and its
                // value is the element's text.
                application.Resources[(string)text.Attribute(XNamespace.Get("http://schemas.microsoft.com/winfx/2006/xaml") + "Key")] = text.Value;
            }
        }

        [Fact]
        public async Task LastExpirationDateIsTheLatestOfThatModelAndType()
        {
            using (new TestDataFolder())
            {
                var hipService = new HIPService(mapper, sessionData, null);
                // This entry's expiration is TestDate plus 12 months, the latest for this model
                // and type.
                await hipService.AddHIP(mapper.Map<HIPResult>(AnsweredHIP("C1-Standard", TestDate)));
                // The same type, one year earlier: its expiration falls at TestDate and loses to
                // the first entry.
                await hipService.AddHIP(mapper.Map<HIPResult>(AnsweredHIP("C1-Standard", TestDate.AddYears(-1))));
                // A later expiration, but under another article type, so it does not count for
                // C1-Standard.
                await hipService.AddHIP(mapper.Map<HIPResult>(AnsweredHIP("C1-Heavy", TestDate.AddYears(1))));

                Assert.Equal(TestDate.AddMonths(12), await hipService.GetExpirationDateForModelType("Cutter C1", "C1-Standard"));
                // A type with no stored HIP gives null rather than a default date.
                Assert.Null(await hipService.GetExpirationDateForModelType("Cutter C1", "C1-Light"));
                Assert.Null(await hipService.GetExpirationDateForModelType("Cutter C1", " "));
            }
        }

        [Fact]
        public void AnUnansweredInspectionFailsTheFinalise()
        {
            var configuration = AnsweredHIP("C1-Standard", TestDate);
            // Null marks the inspection as unanswered, unlike false, which would simply fail it.
            configuration.Sections.OfType<HIPMainSectionObservable>().Last().Inspections[0].Passed = null;

            // AutoMapper wraps the InvalidOperationException raised while mapping the unanswered
            // inspection.
            var error = Assert.Throws<AutoMapperMappingException>(() => mapper.Map<HIPResult>(configuration));
            Assert.IsType<InvalidOperationException>(error.InnerException);
        }

        [Fact]
        public void ADefinitionWithoutArticleTypesClearsTheTypeAndAnAbortBeforeStartFailsTheInspection()
        {
            // As the definition list and the article type box of the HIP selection page set them.
            var selector = new HIPDefinitionSelectorViewModel(null, mapper, null, new HIPService(mapper, sessionData, null), null);
            // Setting the definition selects its first article type and that type's first article
            // number.
            selector.SelectedDefinition = new HIPDefinitionListItemObservable
            {
                ArticleTypes = new[] { new HIPArticleTypeObservable { Name = "C1-Standard", ArticleNumbers = new[] { "ART-100200" } } }
            };
            Assert.Equal("ART-100200", selector.SelectedArticleNumber);
            // An empty article type list clears both the type and the number.
            selector.SelectedDefinition = new HIPDefinitionListItemObservable { ArticleTypes = new HIPArticleTypeObservable[0] };
            Assert.Null(selector.SelectedArticleType);
            Assert.Null(selector.SelectedArticleNumber);
            selector.Cleanup();

            // The diagnostic page's abort, before its start has built the script.
            var finished = 0;
            // Either message counts, because an abort before start may send one or the other.
            Messenger.Default.Register<DiagnosticFinishedMessage>(this, m => finished++);
            Messenger.Default.Register<DiagnosticAbortMessage>(this, m => finished++);
            try
            {
                var inspection = new HIPDiagnosticInspectionObservable();
                // An abort before Start leaves Passed false, not null, so the inspection counts as
                // failed.
                inspection.CommandAbort.Execute(null);
                Assert.False(inspection.Passed);
                var toolCheckInspection = new ToolCheckDiagnosticInspectionObservable();
                toolCheckInspection.CommandAbort.Execute(null);
                Assert.False(toolCheckInspection.Passed);
                // Each of the two aborts sent exactly one of the counted messages.
                Assert.Equal(2, finished);
            }
            finally
            {
                // Removes both handlers, which were registered with this test instance as
                // recipient.
                Messenger.Default.Unregister(this);
            }
        }

        [Fact]
        public void OpenAndCloseTimeIsStoredWithTheTool()
        {
            using (new TestDataFolder())
            {
                // As HIPMainViewModel.HandleOpenAndCloseTimes stores a diagnostic's measurement.
                var openAndCloseTime = mapper.Map<OpenAndCloseTime>(new OpenAndCloseTimeModel
                {
                    OpenTime = 2100, OpenTimeXml = 2000, CloseTime = 2900, CloseTimeXml = 3000, OpenOilTemperature = 35.5
                });
                openAndCloseTime.ArticleNumber = "ART-100200";
                openAndCloseTime.SerialNumber = "SN-0001234";
                openAndCloseTime.HasPressureSensor = true;
                // The call is not awaited, and the row is read back right after it.
                new HIPService(mapper, sessionData, null).AddOpenAndCloseTime(openAndCloseTime);

                using (var context = new SDTContext())
                {
                    var stored = context.OpenAndCloseTimes.Single();
                    Assert.Equal("SN-0001234", stored.SerialNumber);
                    Assert.Equal(2100, stored.OpenTime);
                    // A value from the definition's fields is checked too, not only a measured
                    // one.
                    Assert.Equal(3000, stored.CloseTimeXml);
                    Assert.Equal(35.5, stored.OpenOilTemperature);
                    Assert.True(stored.HasPressureSensor);
                    // A newly stored measurement has no SentDate.
                    Assert.Null(stored.SentDate);
                }
            }
        }

        [Fact]
        public void ToolCheckIsStoredWithItsSnapShots()
        {
            using (new TestDataFolder())
            {
                // As ToolCheckDefinitionViewModel.Start selects and ToolCheckMainViewModel runs and rates it.
                var definition = Definition();
                // The same definition is mapped to the tool-check observables instead of the HIP
                // ones.
                var configuration = mapper.Map<ToolCheckConfigurationObservable>(definition);
                configuration.ArticleType = definition.ArticleTypes[0].Name;
                configuration.ArticleNumber = "ART-100200";
                configuration.SerialNumber = "SN-0001234";
                configuration.ToolCheckSections.Add(new ToolCheckFinaliseSectionObservable());
                configuration.ValidateDate = TestDate;
                // Single requires the definition to have exactly one tool-check main section with
                // exactly one inspection, which must be a diagnostic inspection.
                var section = configuration.ToolCheckSections.OfType<ToolCheckMainSectionObservable>().Single();
                var inspection = Assert.IsType<ToolCheckDiagnosticInspectionObservable>(section.Inspections.Single());
                inspection.Passed = true;
                // The snapshot's references tie it to a section and an inspection; the stored
                // entry keeps them next to the flattened values.
                var snapShot = new SnapShot(new BatterySnapShotData { Temperature = 29.5 }, new ToolSnapShotData { Pressure = 700, RPM = 3200, Stage = 2 })
                {
                    SectionReference = section.Reference,
                    InspectionReference = inspection.Reference
                };
                configuration.SnapShots = new[] { snapShot }.ToList();
                // The mapping does not rate the tool check, so Status is set afterwards, as the
                // main view model's rating would.
                var entry = mapper.Map<ToolCheckEntry>(configuration);
                entry.Status = ToolCheckStatus.Passed;

                // Only the mapper and the session are supplied; the other dependency is null here.
                new ToolCheckService(mapper, null, sessionData).AddToolCheck(entry);

                using (var context = new SDTContext())
                {
                    // Include loads the snapshots together with the entry.
                    var stored = context.ToolChecks.Include(x => x.SnapShots).Single();
                    Assert.Equal("Cutter C1", stored.Model);
                    Assert.Equal("SN-0001234", stored.SerialNumber);
                    Assert.Equal(ToolCheckStatus.Passed, stored.Status);
                    Assert.Equal(TestDate.UtcDateTime, stored.ValidateDate);
                    var stored1 = stored.SnapShots.Single();
                    // The reference comes from the section in Definition.xml.
                    Assert.Equal("TC1", stored1.SectionReference);
                    Assert.Equal(700, stored1.Pressure);
                    Assert.Equal(3200, stored1.RPM);
                    // The battery's Temperature is stored in the entry's BatteryTemperature
                    // column.
                    Assert.Equal(29.5, stored1.BatteryTemperature);
                }
            }
        }
    }
}
