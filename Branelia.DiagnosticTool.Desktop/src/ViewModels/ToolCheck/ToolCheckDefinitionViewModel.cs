/*
 * Backs the page where a tool check is set up. On the first page load it reads all HIP
 * definitions, maps them to list items, and then tries to preselect the definition matching the
 * connected tool. Tool messages drive the rest: when the HCP tool appears it subscribes for the
 * tool's characteristics, whose arrival fills model, version, article and serial number and
 * enables starting, and when a tool goes away those fields are cleared. Start checks the
 * selection, builds a configuration from the newest definition with the chosen model plus the
 * entered values, and navigates on with it. Messages and the background load can arrive in either
 * order, so both paths end in SelectConnectedToolCheck.
 */
using AutoMapper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Desktop.Extensions;
using Branelia.DiagnosticTool.Desktop.Messages;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Desktop.ViewModels.HIP;
using Branelia.DiagnosticTool.HDQ;
using Branelia.DiagnosticTool.HDQ.Messages;
using Branelia.DiagnosticTool.HDQ.ToolModels;
using Branelia.DiagnosticTool.HIP;
using Branelia.DiagnosticTool.HIP.HIPModels;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck
{

    public class ToolCheckDefinitionViewModel : ViewModelBase
    {
        private readonly IFrameNavigationService _frameNavigationService;
        private readonly HIPDefinitionProvider _hipDefinitionProvider;
        private readonly RescueToolService _rescueToolService;
        /// <summary>
        /// The last characteristics reported by the connected HCP tool. While this is null,
        /// SelectConnectedToolCheck does nothing and the configuration built in Start gets no
        /// pressure sensor.
        /// </summary>
        private RescueToolCharacteristics rescueToolCharacteristics;
        /// <summary>
        /// Definitions as loaded; null until Initialize has run, which is how Initialize knows the
        /// loading is still to be done. Start picks its configuration from this list, not from
        /// Definitions.
        /// </summary>
        private IList<ConfigurationModel> configurations;
        private ObservableCollection<HIPDefinitionListItemObservable> definitions;

        private readonly IMapper _mapper;

        /// <summary>
        /// Set true only when tool characteristics arrive, and false by ToolDisconnected or by a
        /// failed check in Start.
        /// </summary>
        private bool canStart;
        private bool isLoading = false;
        private string version;
        private string model;
        private HIPArticleTypeObservable articleType;
        private string articleNumber;
        private string serialNumber;
        public HIPDefinitionListItemObservable toolDefinition;
        /// <summary>
        /// Per-instance token: ToolDataMessage is registered under it and the same token is passed
        /// to each Subscribe call, so only tool data sent with this token reaches
        /// HandleToolResponses.
        /// </summary>
        private readonly Guid messageToken = Guid.NewGuid();


        public ToolCheckDefinitionViewModel(IFrameNavigationService frameNavigationService,
            HIPDefinitionProvider hipDefinitionProvider, IMapper mapper,
            RescueToolService rescueToolService)
        {
            _frameNavigationService = frameNavigationService;
            _hipDefinitionProvider = hipDefinitionProvider;
            _mapper = mapper;
            _rescueToolService = rescueToolService;

            CommandStart = new RelayCommand(Start);

            // The read runs on a worker thread so the page can show while definitions load. Every
            // page load calls Initialize again.
            PageLoadedCommand = new RelayCommand(() =>
            {
                Task.Run(Initialize);
            });

            // Presence and new-characteristic messages are taken without a token, from any sender;
            // only tool data is filtered by messageToken.
            MessengerInstance.Register<ToolPresenceChangedMessage>(this, HandleToolPresenceChanged);
            MessengerInstance.Register<ToolDataMessage>(this, messageToken, HandleToolResponses);
            MessengerInstance.Register<ToolNewCharacteristicMessage>(this, HandleToolNewCharacteristicMessage);
        }

        public ObservableCollection<HIPDefinitionListItemObservable> Definitions
        {
            get => definitions;
            set
            {
                definitions = value;
                RaisePropertyChanged(nameof(Definitions));
            }
        }

        public bool CanStart
        {
            get => canStart;
            set
            {
                canStart = value;
                RaisePropertyChanged(nameof(CanStart));
                // CantStart has no field of its own, so its change is raised here together with
                // CanStart's.
                RaisePropertyChanged(nameof(CantStart));
            }
        }

        public bool CantStart => !canStart;

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        public string Version
        {
            get => version;
            // MVVM Light's Set raises PropertyChanged only when the value differs, unlike the
            // other setters here, which raise on every assignment.
            set => Set(() => Version, ref version, value);
        }

        public string Model
        {
            get => model;
            set
            {
                model = value;
                RaisePropertyChanged(nameof(Model));
            }
        }

        public HIPArticleTypeObservable ArticleType
        {
            get => articleType;
            set
            {
                articleType = value;
                RaisePropertyChanged(nameof(ArticleType));
            }
        }

        public string ArticleNumber
        {
            get => articleNumber;
            set
            {
                articleNumber = value;
                RaisePropertyChanged(nameof(ArticleNumber));
            }
        }

        public string SerialNumber
        {
            get => serialNumber;
            set
            {
                serialNumber = value;
                RaisePropertyChanged(nameof(SerialNumber));
            }
        }

        public HIPDefinitionListItemObservable ToolDefinition
        {
            get => toolDefinition;
            set
            {
                toolDefinition = value;
                RaisePropertyChanged(nameof(ToolDefinition));
            }
        }

        private void RunTest()
        {
        }

        /// <summary>
        /// Reads the definitions only on the first page load; later loads skip straight to
        /// reselecting the connected tool. IsLoading brackets the read so the view can show that
        /// loading is in progress.
        /// </summary>
        private async Task Initialize()
        {
            if (configurations == null)
            {
                IsLoading = true;

                try
                {
                    configurations = await _hipDefinitionProvider.GetAllHIPDefinitions();
                }
                catch (Exception e)
                {
                    // Definitions that cannot be read leave the list empty rather than the page
                    // loading for ever.
                    Log.Error(e, "Loading the tool check definitions failed");
                    configurations = new List<ConfigurationModel>();
                }
                // Definitions is replaced rather than filled.
                Definitions = new ObservableCollection<HIPDefinitionListItemObservable>(configurations.Select(m => _mapper.Map<HIPDefinitionListItemObservable>(m)));

                IsLoading = false;
            }

            // Runs on every load because tool characteristics may have arrived before Definitions
            // existed, when SelectConnectedToolCheck found nothing to match.
            SelectConnectedToolCheck();
        }

        /// <summary>
        /// The checks run in order, and the first one that fails clears CanStart and stays on the
        /// page. A definition must be chosen, an article type is needed only if the definition has
        /// any, the serial number must not be blank, and an article number is needed only if the
        /// chosen type lists some. For example, a definition with article types but none chosen
        /// fails at the second check even when a serial number is filled in.
        /// </summary>
        private void Start()
        {
            if (ToolDefinition == null)
            {
                CanStart = false;
                return;
            }

            if (ToolDefinition.ArticleTypes.Any())
            {
                if (ArticleType == null)
                {
                    CanStart = false;
                    return;
                }
            }

            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                CanStart = false;
                return;
            }

            if (ArticleType?.ArticleNumbers.Any() == true)
            {
                if (string.IsNullOrWhiteSpace(ArticleNumber))
                {
                    CanStart = false;
                    return;
                }
            }

            // Takes the configuration with the highest Version among those whose Model equals the
            // chosen definition's. First throws if no configuration has that model.
            ConfigurationModel latestConfiguration = configurations.OrderByDescending(m => m.Version).First(m => m.Model == ToolDefinition.Model);

            ToolCheckConfigurationObservable configuration = _mapper.Map<ToolCheckConfigurationObservable>(latestConfiguration);
            // A definition without article types leaves ArticleType null; the check then runs
            // without an article type and with no open and close times.
            configuration.ArticleType = ArticleType?.Name;
            configuration.ArticleNumber = ArticleNumber;
            configuration.SerialNumber = SerialNumber;

            configuration.OpenTime = ArticleType?.OpenTime ?? 0;
            configuration.CloseTime = ArticleType?.CloseTime ?? 0;

            // Without characteristics from the tool, the configuration reports no pressure sensor.
            configuration.HasPressureSensor = rescueToolCharacteristics != null ? rescueToolCharacteristics.HasPressureSensor.CheckWithHasPressureSensorBitmask() : false;

            // The configuration travels as the navigation parameter of the pressure alignment
            // page.
            _frameNavigationService.NavigateTo(PageKeys.ToolCheckPressureAlignmentPage, configuration);
        }

        /// <summary>
        /// Only HCP presence starts a characteristics subscription. For HCL only a disappearance is
        /// handled, and it clears the current tool data.
        /// </summary>
        private void HandleToolPresenceChanged(ToolPresenceChangedMessage message)
        {
            switch (message.ToolName)
            {
                case HCPToolConstants.ToolName:

                    if (message.IsPresent)
                    {
                        // Requests the tool's characteristics; the reply comes back through
                        // HandleToolResponses under messageToken.
                        _rescueToolService.Subscribe<RescueToolCharacteristics>(0, messageToken, 1);
                    }
                    else if (rescueToolCharacteristics != null)
                    {
                        ToolDisconnected(rescueToolCharacteristics.ArticleNumber);
                        rescueToolCharacteristics = null;
                        SelectConnectedToolCheck();
                    }

                    break;
                case HCLToolConstants.ToolName:

                    if (!message.IsPresent && rescueToolCharacteristics != null)
                    {
                        ToolDisconnected(rescueToolCharacteristics.ArticleNumber);
                        rescueToolCharacteristics = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// Marks the first definition listing this article number as not connected, then empties
        /// the form fields. ToolDefinition stays selected, so Start is then held back by the blank
        /// serial number.
        /// </summary>
        private void ToolDisconnected(string articleNumber)
        {
            HIPDefinitionListItemObservable definition = Definitions?.FirstOrDefault(x => x.ArticleTypes.Any(s => s.ArticleNumbers.Contains(articleNumber)));
            if (definition != null) definition.IsConnected = false;

            Version = string.Empty;
            Model = string.Empty;
            ArticleNumber = string.Empty;
            SerialNumber = string.Empty;
            ArticleType = null;
            CanStart = false;
        }

        /// <summary>
        /// Only HCP data is handled, and within it only RescueToolCharacteristics, which is
        /// recognised by the name of its runtime type.
        /// </summary>
        private void HandleToolResponses(ToolDataMessage message)
        {
            switch (message.ToolName)
            {
                case HCPToolConstants.ToolName:

                    if (message.Data != null)
                    {
                        switch (message.Data.GetType().Name)
                        {
                            case nameof(RescueToolCharacteristics):
                                rescueToolCharacteristics = message.Data as RescueToolCharacteristics;
                                SelectConnectedToolCheck();
                                // Starting is enabled once characteristics are known, even when no
                                // definition listed the tool's article number and nothing was
                                // selected.
                                CanStart = true;
                                break;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Needs known characteristics with non-blank article and serial numbers and a loaded
        /// Definitions list; otherwise the selection is left as it was. The first definition whose
        /// article types list the tool's article number wins. For article number A1 found in a
        /// definition's second article type, that definition becomes ToolDefinition and that type
        /// becomes ArticleType.
        /// </summary>
        private void SelectConnectedToolCheck()
        {
            if (rescueToolCharacteristics == null) return;
            if (string.IsNullOrWhiteSpace(rescueToolCharacteristics.ArticleNumber)) return;
            if (string.IsNullOrWhiteSpace(rescueToolCharacteristics.SerialNumber)) return;

            HIPDefinitionListItemObservable toolDefinitionConnected = Definitions?.FirstOrDefault(x => x.ArticleTypes.Any(s => s.ArticleNumbers.Contains(rescueToolCharacteristics.ArticleNumber)));

            if (toolDefinitionConnected == null) return;

            toolDefinitionConnected.IsConnected = true;
            ToolDefinition = toolDefinitionConnected;

            Version = ToolDefinition.Version;
            Model = ToolDefinition.Model;
            ArticleNumber = rescueToolCharacteristics.ArticleNumber;
            SerialNumber = rescueToolCharacteristics.SerialNumber;

            ArticleType = toolDefinition.ArticleTypes.FirstOrDefault(x => x.ArticleNumbers.Contains(rescueToolCharacteristics.ArticleNumber));
        }

        /// <summary>
        /// Each such message requests the characteristics again, so changed values pass through
        /// HandleToolResponses and the tool is selected again.
        /// </summary>
        private void HandleToolNewCharacteristicMessage(ToolNewCharacteristicMessage message)
        {
            _rescueToolService.Subscribe<RescueToolCharacteristics>(0, messageToken, 1);
        }

        /// <summary>
        /// RelayCommand is built without a can-execute rule, so CommandStart always runs Start;
        /// CanStart is a separate property.
        /// </summary>
        public ICommand CommandStart { get; set; }
        public ICommand PageLoadedCommand { get; set; }
    }
}
