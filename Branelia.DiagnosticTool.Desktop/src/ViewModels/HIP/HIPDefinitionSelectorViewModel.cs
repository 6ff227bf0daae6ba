/*
 * Lets the user pick a HIP definition, article type, article number and serial number, then opens
 * the test procedure with the chosen configuration. On page load the definitions are fetched once,
 * in the background, and mapped into list items. Messenger handlers track the connected rescue
 * tool and battery by requesting a single characteristics read when a device appears, and by
 * dropping the cached read when it leaves. Matching definitions are marked connected and selected.
 * Selecting a definition cascades through article type, article number, serial and revision, and
 * each accepted article type starts an expiration-date lookup.
 */
using AutoMapper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Branelia.DiagnosticTool.Desktop.Extensions;
using Branelia.DiagnosticTool.Desktop.Messages;
using Branelia.DiagnosticTool.Desktop.Services;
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
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public class HIPDefinitionSelectorViewModel : ViewModelBase
    {
        private readonly HIPDefinitionProvider _hipDefinitionProvider;
        private readonly HIPService _hipService;
        private readonly IMapper _mapper;
        private readonly IFrameNavigationService _frameNavigationService;
        private readonly RescueToolService rescueToolService;

        /// <summary>
        /// Given both to rescueToolService.Subscribe and to the ToolDataMessage registration.
        /// MvvmLight hands a token-registered handler only the messages sent with that same token.
        /// </summary>
        private readonly Guid messageToken = Guid.NewGuid();

        /// <summary>
        /// The last characteristics read from each device, or null when that device is absent or
        /// has not answered yet; they drive the IsConnected flags and the values the
        /// SelectedDefinition setter fills in.
        /// </summary>
        private RescueToolCharacteristics rescueToolCharacteristics;
        private BatteryCharacteristics batteryCharacteristics;

        public HIPDefinitionSelectorViewModel(HIPDefinitionProvider hipDefinitionProvider,
            IMapper mapper,
            IFrameNavigationService frameNavigationService,
            HIPService hipService,
            RescueToolService rescueToolService)
        {
            _hipDefinitionProvider = hipDefinitionProvider;
            _mapper = mapper;
            _frameNavigationService = frameNavigationService;
            _hipService = hipService;
            this.rescueToolService = rescueToolService;

            CommandStart = new RelayCommand(Start);
            // Task.Run puts Initialize on a pool thread, so the load command returns at once and
            // does not wait for the definitions.
            PageLoadedCommand = new RelayCommand(() => Task.Run(Initialize));

            MessengerInstance.Register<ToolPresenceChangedMessage>(this, HandleToolPresenceChanged);
            MessengerInstance.Register<ToolDataMessage>(this, messageToken, HandleToolResponses);
            MessengerInstance.Register<ToolNewCharacteristicMessage>(this, HandleToolNewCharacteristicMessage);
        }

        /// <summary>
        /// A device appearing only asks for one read (iterations: 1); the answer arrives later
        /// through HandleToolResponses. A device leaving clears its definition's flag and its
        /// cached characteristics, and DeviceNames.None leaving clears both devices.
        /// </summary>
        private void HandleToolPresenceChanged(ToolPresenceChangedMessage message)
        {
            if (message.ToolName == DeviceNames.RescueTool)
            {
                if (message.IsPresent)
                {
                    this.rescueToolService.Subscribe<RescueToolCharacteristics>(0, this.messageToken, iterations: 1);
                }
                else
                {
                    if (rescueToolCharacteristics != null)
                    {
                        this.ToolDisconnected(rescueToolCharacteristics.ArticleNumber);
                        this.rescueToolCharacteristics = null;
                        // ToolDisconnected has just cleared the tool's flag, so a battery
                        // definition that is now the only connected one gets selected. For
                        // example, with the tool on X and the battery on Y, removing the tool
                        // leaves one connected definition and Y is selected.
                        this.SelectConnectedBatteryHIP();
                    }                    
                }
            }
            else if (message.ToolName == DeviceNames.Battery)
            {
                if (message.IsPresent)
                {
                    this.rescueToolService.Subscribe<BatteryCharacteristics>(0, this.messageToken, iterations: 1);
                }
                else
                {
                    if (batteryCharacteristics != null)
                    {
                        // Unlike the tool branch, losing the battery does not reselect the rescue
                        // tool's definition.
                        this.ToolDisconnected(batteryCharacteristics.ArticleNumber);
                        this.batteryCharacteristics = null;
                    }                                        
                }
            }
            else if (message.ToolName == DeviceNames.None)
            {
                if (!message.IsPresent)
                {                    
                    if (rescueToolCharacteristics != null)
                    {
                        this.ToolDisconnected(rescueToolCharacteristics.ArticleNumber);
                        this.rescueToolCharacteristics = null;    
                    }
                    if (batteryCharacteristics != null)
                    {
                        this.ToolDisconnected(batteryCharacteristics.ArticleNumber);
                        this.batteryCharacteristics = null; 
                    }
                }
            }
        }

        /// <summary>
        /// Flags only the first definition with an article type listing the number; nothing happens
        /// before the definitions are loaded or when no type lists the number.
        /// </summary>
        private void ToolDisconnected(string articleNumber)
        {
            if (Definitions != null)
            {
                var definition = Definitions.FirstOrDefault(x => x.ArticleTypes.Any(s => s.ArticleNumbers.Contains(articleNumber)));
                if (definition != null)
                {
                    definition.IsConnected = false;     
                }
            }
        }

        /// <summary>
        /// Data is matched by its runtime type's name, so data of any other type is ignored. The
        /// tool branch returns, and the battery check is skipped then, since ToolName cannot match
        /// both.
        /// </summary>
        private void HandleToolResponses(ToolDataMessage message)
        {
            if (message.ToolName == DeviceNames.RescueTool)
            {
                if (message.Data != null)
                {
                    if (message.Data.GetType().Name == typeof(RescueToolCharacteristics).Name)
                    {
                        rescueToolCharacteristics = message.Data as RescueToolCharacteristics;
                        SelectConnectedToolHIP();
                        return;
                    }
                }
            }

            if (message.ToolName == DeviceNames.Battery)
            {
                if (message.Data != null)
                {
                    if (message.Data.GetType().Name == typeof(BatteryCharacteristics).Name)
                    {
                        batteryCharacteristics = message.Data as BatteryCharacteristics;
                        SelectConnectedBatteryHIP();
                    }                    
                }
            }
        }

        /// <summary>
        /// Whatever the message holds, a fresh single read of the rescue tool's characteristics is
        /// requested.
        /// </summary>
        private void HandleToolNewCharacteristicMessage(ToolNewCharacteristicMessage message)
        {
            this.rescueToolService.Subscribe<RescueToolCharacteristics>(0, this.messageToken, iterations: 1);
        }

        /// <summary>
        /// Replaced as a whole by Initialize, while the handlers change the items' IsConnected
        /// flags in place.
        /// </summary>
        public ObservableCollection<HIPDefinitionListItemObservable> Definitions
        {
            get => definitions;
            set
            {
                definitions = value;
                RaisePropertyChanged(nameof(Definitions));
            }
        }
        private ObservableCollection<HIPDefinitionListItemObservable> definitions;

        public HIPDefinitionListItemObservable SelectedDefinition
        {
            get => selectedDefinition;
            set
            {
                // Null is dropped, so the previous definition stays selected.
                if (value != null)
                {
                    selectedDefinition = value;
                    RaisePropertyChanged(nameof(SelectedDefinition));

                    // Ensure the the combobox selections are up to date before selecting the new item.
                    Thread.Sleep(100);

                    // For a connected definition, the rescue tool's article number wins when the
                    // definition lists it; otherwise the battery's is used. For example, with
                    // types A [111, 112] and B [113] and a tool reporting 113, type B and number
                    // 113 are chosen, and serial and revision come from the tool. If neither
                    // number is listed, the previous article type, number and serial stay.
                    if(this.selectedDefinition.IsConnected)
                    {
                        if (this.rescueToolCharacteristics != null && !String.IsNullOrWhiteSpace(this.rescueToolCharacteristics.ArticleNumber)
                            && this.selectedDefinition.ArticleTypes.Any(x => x.ArticleNumbers.Contains(this.rescueToolCharacteristics.ArticleNumber)))
                        {
                            // Same predicate as the Any check above, so a type is found and
                            // SelectedArticleType.ArticleNumbers is safe to read below.
                            this.SelectedArticleType = this.selectedDefinition.ArticleTypes.FirstOrDefault(x => x.ArticleNumbers.Contains(this.rescueToolCharacteristics.ArticleNumber));

                            // Ensure the the combobox selections are up to date before selecting the new item.
                            Thread.Sleep(100);

                            // The listed article number equal to the tool's number is chosen.
                            this.SelectedArticleNumber = this.SelectedArticleType.ArticleNumbers.FirstOrDefault(x => x == this.rescueToolCharacteristics.ArticleNumber);

                            this.SerialNumber = this.rescueToolCharacteristics.SerialNumber;
                            this.RevisionNumber = this.rescueToolCharacteristics.Revision;
                        }
                        else if(this.batteryCharacteristics != null)
                        {
                            if(String.IsNullOrWhiteSpace(this.batteryCharacteristics.ArticleNumber) == false)
                            {
                                if (this.selectedDefinition.ArticleTypes.Any(x => x.ArticleNumbers.Contains(this.batteryCharacteristics.ArticleNumber)))
                                {
                                    this.SelectedArticleType = this.selectedDefinition.ArticleTypes.FirstOrDefault(x => x.ArticleNumbers.Contains(this.batteryCharacteristics.ArticleNumber));

                                    // Ensure the the combobox selections are up to date before selecting the new item.
                                    Thread.Sleep(100);

                                    this.SelectedArticleNumber = this.SelectedArticleType.ArticleNumbers.FirstOrDefault(x => x == this.batteryCharacteristics.ArticleNumber);

                                    this.SerialNumber = this.batteryCharacteristics.SerialNumber;
                                    // The battery's Revision is not a string, hence ToString; the
                                    // tool's revision is assigned as it is.
                                    this.RevisionNumber = this.batteryCharacteristics.Revision.ToString();
                                }
                            }
                        }
                    }
                    else
                    {
                        // For a definition without article types this yields null, which the
                        // SelectedArticleType setter accepts only in that case.
                        this.SelectedArticleType = this.selectedDefinition?.ArticleTypes?.FirstOrDefault();

                        // Ensure the the combobox selections are up to date before selecting the new item.
                        Thread.Sleep(100);

                        this.SelectedArticleNumber = this.SelectedArticleType?.ArticleNumbers?.FirstOrDefault();

                        this.SerialNumber = String.Empty;
                        this.RevisionNumber = String.Empty;
                    }  

                    // ArticleTypes has no backing field, so the view learns of the new list only
                    // through this notification.
                    RaisePropertyChanged(nameof(ArticleTypes));
                    RaisePropertyChanged(nameof(CanStart));
                }
            }
        }

        public HIPArticleTypeObservable[] ArticleTypes
        {
            get => SelectedDefinition?.ArticleTypes;
        }

        public HIPArticleTypeObservable SelectedArticleType
        {
            get => selectedArticleType;
            set
            {
                // Null is ignored here as well while the definition offers article types, so the
                // previous article type stays; a definition without any clears it.
                if (value != null || SelectedDefinition?.ArticleTypes?.Any() != true)
                {
                    // Each accepted value refreshes ArticleNumbers and the article-number binding,
                    // but keeps the old SelectedArticleNumber; the SelectedDefinition setter
                    // assigns the number next.
                    selectedArticleType = value;
                    RaisePropertyChanged(nameof(SelectedArticleType));

                    RaisePropertyChanged(nameof(ArticleNumbers));
                    RaisePropertyChanged(nameof(CanStart));

                    // Not awaited; CheckExpirationDate reads the selection as it stands when it
                    // runs.
                    Task.Run(CheckExpirationDate);
                    RaisePropertyChanged(nameof(SelectedArticleNumber));
                }
            }
        }

        public string[] ArticleNumbers
        {
            get => SelectedArticleType?.ArticleNumbers;
        }

        /// <summary>
        /// Not checked against ArticleNumbers, so any string the view passes is kept.
        /// </summary>
        public string SelectedArticleNumber
        {
            get => selectedArticleNumber;
            set
            {
                selectedArticleNumber = value;
                RaisePropertyChanged(nameof(SelectedArticleNumber));
                RaisePropertyChanged(nameof(CanStart));
            }
        }

        public string SerialNumber
        {
            get => serialNumber;
            set
            {
                serialNumber = value;
                RaisePropertyChanged(nameof(SerialNumber));
                RaisePropertyChanged(nameof(CanStart));
            }
        }

        /// <summary>
        /// Raises no change notification and is not part of CanStart; it only travels into Start's
        /// selection.
        /// </summary>
        public string RevisionNumber
        {
            get => revisionNumber;
            set
            {
                revisionNumber = value;                
            }
        }

        /// <summary>
        /// Recomputed each time a setter raises CanStart. For example, a serial of "  " keeps it
        /// false even with everything else chosen.
        /// </summary>
        public bool CanStart => SelectedDefinition != null && SelectedArticleNumber != null && SelectedArticleType != null && !string.IsNullOrWhiteSpace(SerialNumber);

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        public DateTimeOffset? LastExpirationDate
        {
            get => lastExpirationDate;
            set
            { 
                lastExpirationDate = value;
                RaisePropertyChanged(nameof(LastExpirationDate));
            }
        }

        public ICommand CommandStart { get; set; }
        /// <summary>
        /// Raw models from the provider, null until the first load finishes. That null check is
        /// what makes Initialize load only once, and Start picks the model version from here.
        /// </summary>
        private IList<ConfigurationModel> configurations;
        private HIPDefinitionListItemObservable selectedDefinition;
        private HIPArticleTypeObservable selectedArticleType;
        private string selectedArticleNumber;
        private string serialNumber;
        private string revisionNumber;
        private bool isLoading;
        private DateTimeOffset? lastExpirationDate;

        public ICommand PageLoadedCommand { get; set; }

        /// <summary>
        /// Later page loads skip the fetch and only rerun the device-based selection, with the tool
        /// first and then the battery.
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
                    Log.Error(e, "Loading the HIP definitions failed");
                    // An empty list also marks the load as done, so later page loads do not try
                    // again.
                    configurations = new List<ConfigurationModel>();
                }

                // One list item is mapped from each configuration model returned by the provider.
                Definitions =
                new ObservableCollection<HIPDefinitionListItemObservable>(
                    configurations.Select(m => _mapper.Map<HIPDefinitionListItemObservable>(m)));
                IsLoading = false;
            }

            // Devices that answered while Definitions was still null were skipped by the handlers;
            // this applies their cached characteristics now.
            this.SelectConnectedToolHIP();
            this.SelectConnectedBatteryHIP();
        }

        /// <summary>
        /// Needs a non-blank article number and serial number. It marks the first matching
        /// definition connected and selects it, replacing whatever the user had chosen.
        /// </summary>
        private void SelectConnectedToolHIP()
        {
            if (rescueToolCharacteristics != null && !String.IsNullOrWhiteSpace(rescueToolCharacteristics.ArticleNumber))
            {
                if (!String.IsNullOrWhiteSpace(rescueToolCharacteristics.SerialNumber))
                {
                    if (Definitions != null)
                    {
                        var definition = Definitions.FirstOrDefault(x => x.ArticleTypes.Any(s => s.ArticleNumbers.Contains(rescueToolCharacteristics.ArticleNumber)));
                        if (definition != null)
                        {
                            definition.IsConnected = true;
                            this.SelectedDefinition = definition;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs only a non-blank article number. The match is flagged connected but selected only
        /// when it is the sole connected definition. For example, with the tool on X and the
        /// battery on Y, two are connected and Y is not selected; with both on X the count is one
        /// and X is reselected.
        /// </summary>
        private void SelectConnectedBatteryHIP()
        {
            if (this.batteryCharacteristics != null)
            {
                if (!String.IsNullOrWhiteSpace(batteryCharacteristics.ArticleNumber))
                {
                    if (Definitions != null)
                    {
                        var definition = Definitions.FirstOrDefault(x => x.ArticleTypes.Any(s => s.ArticleNumbers.Contains(batteryCharacteristics.ArticleNumber)));
                        if (definition != null)
                        {
                            definition.IsConnected = true;

                            if (this.Definitions.Where(x => x.IsConnected).Count() == 1)
                            {
                                this.SelectedDefinition = definition;
                            }
                        }
                    }
                }
            }
        }

        private async Task CheckExpirationDate()
        {
            // With no definition or article type, the previous LastExpirationDate stays.
            if (SelectedDefinition is null || SelectedArticleType is null)
                return;

            // Assigned on the pool thread that Task.Run started, so the change notification is
            // raised from there.
            LastExpirationDate = await _hipService.GetExpirationDateForModelType(SelectedDefinition.Model, SelectedArticleType.Name);
        }

        /// <summary>
        /// Checks run in a fixed order: definition, article type (only if the definition offers
        /// any), article number (only if the type lists any), then serial. The first failure throws
        /// an Exception carrying a message for the user, and nothing is navigated.
        /// </summary>
        private void Start()
        {
            if (SelectedDefinition == null)
            {
                throw new Exception("Please select a HIP definition");
            }

            if (SelectedDefinition.ArticleTypes.Any())
            {
                if (SelectedArticleType == null)
                {
                    throw new Exception("Please select a clamping force or article type.");
                }
            }

            if (SelectedArticleType?.ArticleNumbers.Any() == true)
            {
                if (string.IsNullOrWhiteSpace(SelectedArticleNumber))
                {
                    throw new Exception("No article number selected, please select an article number.");
                }
            }

            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                throw new Exception("Serial number not filled in, please scan or enter the serial number.");
            }

            // Takes the highest Version among configurations of the selected model; for versions
            // 1, 3 and 2 of one model, version 3 is used.
            var selectedModel = configurations.OrderByDescending(m => m.Version).First(m => m.Model == SelectedDefinition.Model);
            var selection = _mapper.Map<HIPConfigurationObservable>(selectedModel);

            selection.ArticleType = SelectedArticleType.Name;
            selection.ArticleNumber = selectedArticleNumber;
            selection.SerialNumber = SerialNumber;
            selection.RevisionNumber = RevisionNumber;
            selection.OpenTime = selectedArticleType.OpenTime;
            selection.CloseTime = SelectedArticleType.CloseTime;
            // Without rescue tool characteristics the flag is false; otherwise the reported value
            // goes through the bitmask extension.
            selection.HasPressureSensor = this.rescueToolCharacteristics == null ? false : rescueToolCharacteristics.HasPressureSensor.CheckWithHasPressureSensorBitmask();

            // The selection object is the parameter handed to the test procedure page.
            _frameNavigationService.NavigateTo(Routes.TestProcedureExecutor, selection);
        }

        public override void Cleanup()
        {
            // The null assignments to SelectedDefinition and SelectedArticleType are ignored by
            // their setters (the article type's while the definition offers any) and leave those
            // values as they were.
            SelectedDefinition = null;
            SelectedArticleType = null;
            SelectedArticleNumber = null;
            SerialNumber = null;
            IsLoading = false;
            LastExpirationDate = null;

            // MvvmLight's base Cleanup unregisters this instance from MessengerInstance.
            // configurations is left as it is, so a later page load reuses the already loaded
            // definitions.
            base.Cleanup();
        }
    }
}
