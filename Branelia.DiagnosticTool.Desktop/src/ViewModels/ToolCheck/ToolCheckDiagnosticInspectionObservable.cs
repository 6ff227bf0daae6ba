/*
 * Drives the on-screen state of one scripted diagnostic inspection. Start builds an HIPDiagnostic
 * from Script on first use, clears the panels with ResetProps and runs it. From then on the
 * diagnostic's progress arrives as messenger messages filtered by this instance's token. Each
 * handler switches the Show* flags and values for the timers, progress bar, instruction, yes/no
 * question, value input, error text and pressure gauge. User answers go back through
 * Diagnostic.AnswerQuestion, and a pass-or-fail message sets Passed and announces completion with
 * DiagnosticFinishedMessage.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Branelia.DiagnosticTool.Api.Interface;
using Branelia.DiagnosticTool.Desktop.Messages.HIP;
using Branelia.DiagnosticTool.Desktop.Services;
using Branelia.DiagnosticTool.Essentials.Extensions;
using Branelia.DiagnosticTool.HIP.Enums;
using Branelia.DiagnosticTool.HIP.Messages;
using Branelia.DiagnosticTool.HIP.Model;
using Branelia.DiagnosticTool.HIP.RuntimeCompile;
using System;
using System.Windows.Input;
using WPFSharp.Globalizer;

namespace Branelia.DiagnosticTool.Desktop.ViewModels.ToolCheck
{
    public class ToolCheckDiagnosticInspectionObservable : ToolCheckInspectionObservable
    {
        /// <summary>
        /// A new Guid for each instance. Every messenger registration below uses it, and Start
        /// hands it to the diagnostic builder, so the handlers receive only messages sent with this
        /// same token and not those meant for other inspections.
        /// </summary>
        public System.Guid token = Guid.NewGuid();
        private string instructions = string.Empty;
        private string userQuestion = string.Empty;
        private bool showPressureGauge;
        private double pressureSensor;
        /// <summary>
        /// "-" is the text shown while there is no pressure reading;
        /// HidePressureGaugeMessageReceived puts it back.
        /// </summary>
        private string pressureSensorString = "-";

        private const double TIMER_INTERVAL = 30;
        private double time;
        private double visualTime;
        private double timeMax;
        private bool showProgressBar;
        private double progress;
        private double progressMax;
        private bool showInstruction;
        private bool showInstructionsIcon;
        private HandleStatus instructionIcon;
        private bool showQuestion;
        private int? inputStartValue;
        private int? inputEndValue;
        private bool showInput;
        private bool showEndValueInput;
        private string errorText;
        private bool showInputQuestion;
        private bool showTimer;
        public bool showVisualTimer;
        /// <summary>
        /// Used to convert pressures from bar, to supply the gauge bounds and to provide the unit
        /// label shown after the reading.
        /// </summary>
        private readonly UnitService unitService;

        public ToolCheckDiagnosticInspectionObservable()
        {
            // Resolved from the SimpleIoc default container, so UnitService must be registered
            // before this view model is constructed.
            unitService = SimpleIoc.Default.GetInstance<UnitService>();

            CommandStart = new RelayCommand(Start);
            CommandAbort = new RelayCommand(Abort);

            // Both answer commands share one handler and differ only in the flag passed to the
            // diagnostic.
            CommandUserQuestionSuccess = new RelayCommand(() => UserQuestionAnswered(true));
            CommandUserQuestionFail = new RelayCommand(() => UserQuestionAnswered(false));

            // Each registration pairs a message type with its handler; messages of that type sent
            // without this token, or with another token, do not reach this instance.
            MessengerInstance.Register<DiagnosticStartTimerMessage>(this, token, StartTimerMessageReceived);
            MessengerInstance.Register<DiagnosticStopTimerMessage>(this, token, StopTimerMessageReceived);
            MessengerInstance.Register<DiagnosticSetTimeMessage>(this, token, SetTime);

            MessengerInstance.Register<DiagnosticStartVisualTimerMessage>(this, token, StartVisualTimerMessageReceived);
            MessengerInstance.Register<DiagnosticStopVisualTimerMessage>(this, token, StopVisualTimerMessageReceived);
            MessengerInstance.Register<DiagnosticSetVisualTimerMessage>(this, token, SetVisualTime);

            MessengerInstance.Register<DiagnosticStartProgressMessage>(this, token, StartProgressMessageReceived);
            MessengerInstance.Register<DiagnosticUpdateProgressMessage>(this, token, UpdateProgressMessageReceived);

            MessengerInstance.Register<DiagnosticSetInstructionMessage>(this, token, SetInstructionMessageReceived);
            MessengerInstance.Register<DiagnosticSetInstructionIconMessage>(this, token, SetInstructionIconMessageReceived);
            MessengerInstance.Register<DiagnosticSetUserQuestionMessage>(this, token, SetUserQuestionMessageReceived);
            MessengerInstance.Register<DiagnosticPassOrFailMessage>(this, token, PassOrFailMessageReceived);

            MessengerInstance.Register<DiagnosticShowUserInputMessage>(this, token, ShowUserInputMessageReceived);
            MessengerInstance.Register<DiagnosticSetErrorMessage>(this, token, SetErrorMessage);

            MessengerInstance.Register<DiagnosticHideTimerMessage>(this, token, HideTimerMessageReceived);
            MessengerInstance.Register<DiagnosticHideProgressMessage>(this, token, HideProgressMessageReceived);

            MessengerInstance.Register<DiagnosticShowPressureGauge>(this, token, ShowPressureGaugeMessageReceived);
            MessengerInstance.Register<DiagnosticHidePressureGauge>(this, token, HidePressureGaugeMessageReceived);
            MessengerInstance.Register<DiagnosticUpdatePressureGauge>(this, token, UpdatePressureGaugeMessageReceived);
        }

        public HIPDiagnostic Diagnostic { get; set; }
        public string Script { get; set; }

        public ICommand CommandStart { get; set; }
        public ICommand CommandAbort { get; set; }
        public ICommand CommandUserQuestionSuccess { get; set; }
        public ICommand CommandUserQuestionFail { get; set; }

        public bool ShowTimer
        {
            get
            {
                return showTimer;
            }
            set
            {
                showTimer = value;
                RaisePropertyChanged(nameof(ShowTimer));
            }
        }

        public bool ShowVisualTimer
        {
            get
            {
                return showVisualTimer;
            }
            set
            {
                showVisualTimer = value;
                RaisePropertyChanged(nameof(ShowVisualTimer));
            }
        }

        public double Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
                RaisePropertyChanged(nameof(Time));
                // TimeLeft is derived from Time, so it has to be announced here for bindings to
                // refresh the remaining time.
                RaisePropertyChanged(nameof(TimeLeft));
            }
        }

        /// <summary>
        /// Counts down and never goes negative, e.g. TimeMax 30 and Time 12 give 18, while Time 32
        /// gives 0 instead of -2.
        /// </summary>
        public double TimeLeft => Math.Max(0, TimeMax - Time);

        public double TimeMax
        {
            get
            {
                return timeMax;
            }
            set
            {
                timeMax = value;
                RaisePropertyChanged(nameof(TimeMax));
            }
        }

        public double VisualTime
        {
            get
            {
                return visualTime;
            }
            set
            {
                visualTime = value;
                RaisePropertyChanged(nameof(VisualTime));
            }
        }

        public bool ShowProgressBar
        {
            get
            {
                return showProgressBar;
            }
            set
            {
                showProgressBar = value;
                RaisePropertyChanged(nameof(ShowProgressBar));
            }
        }

        public double Progress
        {
            get
            {
                return progress;
            }
            set
            {
                progress = value;
                RaisePropertyChanged(nameof(Progress));
            }
        }

        public double ProgressMax
        {
            get
            {
                return progressMax;
            }
            set
            {
                progressMax = value;
                RaisePropertyChanged(nameof(ProgressMax));
            }
        }

        public bool ShowInstruction
        {
            get
            {
                return showInstruction;
            }
            set
            {
                showInstruction = value;
                RaisePropertyChanged(nameof(ShowInstruction));
            }
        }

        public string Instruction
        {
            get
            {
                return instructions;
            }
            set
            {
                instructions = value;
                RaisePropertyChanged(nameof(Instruction));
            }
        }

        public bool ShowInstructionIcon
        {
            get
            {
                return showInstructionsIcon;
            }
            set
            {
                showInstructionsIcon = value;
                RaisePropertyChanged(nameof(ShowInstructionIcon));
            }
        }

        public HandleStatus InstructionIcon
        {
            get
            {
                return instructionIcon;
            }
            set
            {
                instructionIcon = value;
                RaisePropertyChanged(nameof(InstructionIcon));
            }
        }

        public bool ShowQuestion
        {
            get
            {
                return showQuestion;
            }
            set
            {
                showQuestion = value;
                RaisePropertyChanged(nameof(ShowQuestion));
            }
        }

        public string UserQuestion
        {
            get
            {
                return userQuestion;
            }
            set
            {
                userQuestion = value;
                RaisePropertyChanged(nameof(UserQuestion));
            }
        }

        public int? InputStartValue
        {
            get
            {
                return inputStartValue;
            }
            set
            {
                inputStartValue = value;
                // Raised by string name rather than nameof, so these strings must match the
                // property names exactly or bound views stop updating.
                RaisePropertyChanged("InputStartValue");
                // InputResult depends on both input values, so a change to either one must refresh
                // it.
                RaisePropertyChanged("InputResult");
            }
        }

        public int? InputEndValue
        {
            get
            {
                return inputEndValue;
            }
            set
            {
                inputEndValue = value;
                RaisePropertyChanged("InputEndValue");
                RaisePropertyChanged("InputResult");
            }
        }

        public string InputResult
        {
            get
            {
                // Returns null until both the start and end values have been entered.
                if (!InputStartValue.HasValue || !InputEndValue.HasValue)
                {
                    return null;
                }

                // Example: start 200 and end 150 give 150 / 200 * 100 = 75 and an offset of |100 -
                // 75| = 25, shown as "-25%". Start 100 and end 110 give 110 and an offset of 10,
                // also shown as "-10%", because the absolute value drops the direction.
                var result = (double)InputEndValue.Value / (double)InputStartValue.Value * 100;
                var offset = Math.Round(Math.Abs(100 - result), 2);

                return $"-{offset}%";
            }
        }

        public bool ShowInput
        {
            get
            {
                return showInput;
            }
            set
            {
                showInput = value;
                RaisePropertyChanged(nameof(ShowInput));
            }
        }

        public bool ShowEndValueInput
        {
            get
            {
                return showEndValueInput;
            }
            set
            {
                showEndValueInput = value;
                RaisePropertyChanged(nameof(ShowEndValueInput));
            }
        }

        public string ErrorText
        {
            get
            {
                return errorText;
            }
            set
            {
                errorText = value;
                RaisePropertyChanged("ErrorText");
                // ShowError is computed from ErrorText, so it is refreshed together with it.
                RaisePropertyChanged("ShowError");
            }
        }
        public bool ShowError => !string.IsNullOrEmpty(ErrorText);

        public bool ShowInputQuestion
        {
            get
            {
                return showInputQuestion;
            }
            set
            {
                showInputQuestion = value;
                RaisePropertyChanged(nameof(ShowInputQuestion));
            }
        }

        public bool ShowPressureGauge
        {
            get
            {
                return showPressureGauge;
            }
            set
            {
                showPressureGauge = value;
                RaisePropertyChanged(nameof(ShowPressureGauge));
            }
        }

        /// <summary>
        /// The gauge bounds are the unit service's gauge conversions of 0 and 720. They are
        /// recomputed on every read and also limit each reading in
        /// UpdatePressureGaugeMessageReceived.
        /// </summary>
        public int PressureSensorMin => unitService.ConvertPressureFromBarForGauge(0);
        public int PressureSensorMax => unitService.ConvertPressureFromBarForGauge(720);

        public double PressureSensor
        {
            get
            {
                return pressureSensor;
            }
            set
            {
                pressureSensor = value;
                RaisePropertyChanged(nameof(PressureSensor));
            }
        }

        public string PressureSensorString
        {
            get
            {
                return pressureSensorString;
            }
            set
            {
                pressureSensorString = value;
                RaisePropertyChanged(nameof(PressureSensorString));
            }
        }

        /// <summary>
        /// Runs the inspection's script. The diagnostic is built only when none exists yet, so
        /// later starts reuse the same Diagnostic and ignore any change to Script.
        /// </summary>
        public void Start()
        {
            if (Diagnostic == null)
            {
                HIPDiagnosticBuilder diagnosticBuilder = SimpleIoc.Default.GetInstance<HIPDiagnosticBuilder>();
                ToolCheckMainViewModel mainViewModel = SimpleIoc.Default.GetInstance<ToolCheckMainViewModel>();
                // Open and close times, article type and pressure-sensor presence come from the
                // shared ToolCheckMainViewModel configuration, and the token ties the built
                // diagnostic to this instance.
                Diagnostic = diagnosticBuilder.Build(Script, token, mainViewModel.Configuration.OpenTime, mainViewModel.Configuration.CloseTime, mainViewModel.Configuration.ArticleType, mainViewModel.Configuration.HasPressureSensor);
            }

            // State is cleared and the start announced before Diagnostic.Start, so messages sent
            // while the script runs land on empty panels and are not overwritten afterwards.
            ResetProps();
            MessengerInstance.Send(new DiagnosticStartedMessage(this));

            Diagnostic.Start();
        }

        #region Local functions

        /// <summary>
        /// Hides the timer, progress, instruction, icon, question and input panels and zeroes their
        /// values. ShowVisualTimer, VisualTime, ShowEndValueInput and the pressure gauge are left
        /// unchanged.
        /// </summary>
        internal void ResetProps()
        {
            ShowTimer = false;
            Time = 0;
            TimeMax = 0;

            Progress = 0;
            ProgressMax = 0;

            ShowInstruction = false;
            Instruction = string.Empty;

            ShowInstructionIcon = false;
            InstructionIcon = HandleStatus.None;

            ShowProgressBar = false;
            ShowQuestion = false;
            ShowInput = false;
            InputEndValue = null;
            // Setting the inputs to null also raises InputResult, which then evaluates to null.
            InputStartValue = null;
            // A null ErrorText also makes ShowError false.
            ErrorText = null;
            ShowInputQuestion = false;
        }

        /// <summary>
        /// Marks the inspection as failed before stopping the script and announcing the abort. Before
        /// the first Start there is no Diagnostic to stop.
        /// </summary>
        private void Abort()
        {
            Passed = false;
            Diagnostic?.Stop();

            MessengerInstance.Send(new DiagnosticAbortMessage());
        }

        /// <summary>
        /// Only announces completion; the result has already been stored in Passed by the caller.
        /// </summary>
        private void Finish()
        {
            MessengerInstance.Send(new DiagnosticFinishedMessage());
        }

        private void UserQuestionAnswered(bool answer)
        {
            // All three question panels are hidden before the answer is forwarded, so a new
            // question raised in response is not hidden afterwards.
            ShowQuestion = false;
            ShowInput = false;
            ShowInputQuestion = false;

            Diagnostic.AnswerQuestion(answer);
        }

        #endregion

        #region Messages

        private void SetErrorMessage(DiagnosticSetErrorMessage message)
        {
            // The error value's ToString name is used as the resource key, and the localized
            // resource is cast to string.
            ErrorText = (string)GlobalizedApplication.Instance.GetResource(message.Error.ToString());
        }

        private void ShowUserInputMessageReceived(DiagnosticShowUserInputMessage message)
        {
            ShowInput = true;
            ShowTimer = false;

            ShowInstruction = false;
            ShowInstructionIcon = false;

            // A null message leaves the end-value field hidden.
            ShowEndValueInput = message?.ShowEndValueInput ?? false;
        }

        private void StartTimerMessageReceived(DiagnosticStartTimerMessage message)
        {
            // The message value is divided by 1000, e.g. a Max of 30000 gives a TimeMax of 30.
            TimeMax = message.Max / 1_000.0;
            ShowTimer = true;
            // Time is set last, so TimeLeft is raised with the new TimeMax already in place.
            Time = 0;
        }

        private void StopTimerMessageReceived(DiagnosticStopTimerMessage message)
        {
            Time = 0;
            ShowTimer = false;
        }

        /// <summary>
        /// A null message is ignored and the current Time is kept.
        /// </summary>
        private void SetTime(DiagnosticSetTimeMessage message)
        {
            if (message != null)
            {
                Time = message.Time / 1_000.0;
            }
        }

        private void HideTimerMessageReceived(DiagnosticHideTimerMessage message)
        {
            ShowTimer = false;
        }

        /// <summary>
        /// The visual timer writes the same TimeMax that the regular timer uses, so starting it
        /// also changes TimeLeft's upper bound.
        /// </summary>
        private void StartVisualTimerMessageReceived(DiagnosticStartVisualTimerMessage message)
        {
            TimeMax = message.Max / 1_000.0;
            ShowVisualTimer = true;
            VisualTime = 0;
        }

        private void StopVisualTimerMessageReceived(DiagnosticStopVisualTimerMessage message)
        {
            VisualTime = 0;
            ShowVisualTimer = false;
        }

        /// <summary>
        /// Same scaling as SetTime, e.g. 1500 becomes 1.5; a null message is ignored.
        /// </summary>
        private void SetVisualTime(DiagnosticSetVisualTimerMessage message)
        {
            if (message != null)
            {
                VisualTime = message.Time / 1_000.0;
            }
        }

        private void ShowPressureGaugeMessageReceived(DiagnosticShowPressureGauge message)
        {
            ShowPressureGauge = true;
        }

        private void UpdatePressureGaugeMessageReceived(DiagnosticUpdatePressureGauge message)
        {
            if (message != null)
            {
                // The incoming value is treated as bar and converted to the unit service's current
                // unit before display.
                double pressure = unitService.ConvertPressureFromBar(message.Pressure);
                // LimitDouble receives the gauge bounds and the result is rounded to a whole
                // number; Math.Round uses banker's rounding by default, so 12.5 becomes 12 and
                // 13.5 becomes 14.
                PressureSensor = Math.Round(pressure.LimitDouble(PressureSensorMin, PressureSensorMax));
                // The label combines the rounded reading with the unit service's PressureType.
                PressureSensorString = $"{PressureSensor} {unitService.PressureType}";
            }
        }

        private void HidePressureGaugeMessageReceived(DiagnosticHidePressureGauge message)
        {
            // Hiding also resets the reading and the text, so the next show starts from 0 and "-".
            ShowPressureGauge = false;
            PressureSensor = 0;
            PressureSensorString = "-";
        }

        private void StartProgressMessageReceived(DiagnosticStartProgressMessage message)
        {
            // Progress is reset after ProgressMax is set, so the bar appears empty on the new
            // scale.
            ProgressMax = message.Max;
            ShowProgressBar = true;
            Progress = 0;
        }

        private void UpdateProgressMessageReceived(DiagnosticUpdateProgressMessage message)
        {
            Progress = message.Progress;
        }

        private void HideProgressMessageReceived(DiagnosticHideProgressMessage message)
        {
            ShowProgressBar = false;
        }

        private void SetInstructionMessageReceived(DiagnosticSetInstructionMessage message)
        {
            // While the value input is shown, only the instruction text changes and the panel
            // visibility is kept, so the input stays in front.
            if (!showInput)
            {
                ShowInstruction = true;
                ShowQuestion = false;
            }

            Instruction = message.Instruction;
        }

        private void SetInstructionIconMessageReceived(DiagnosticSetInstructionIconMessage message)
        {
            // HandleStatus.None hides the icon; any other status shows it.
            ShowInstructionIcon = message.HandleStatus != HandleStatus.None;
            InstructionIcon = message.HandleStatus;
        }

        private void PassOrFailMessageReceived(DiagnosticPassOrFailMessage message)
        {
            // The result is stored before the finished message goes out, so receivers of that
            // message see the final Passed value.
            Passed = message.Passed;
            Finish();
        }

        private void SetUserQuestionMessageReceived(DiagnosticSetUserQuestionMessage message)
        {
            // During value input, the question text goes into Instruction and shows as an input
            // question. Otherwise the yes/no question panel replaces the instruction, icon, timer
            // and progress bar.
            if (showInput)
            {
                Instruction = message.Question;
                ShowInputQuestion = true;
            }
            else
            {
                ShowQuestion = true;
                ShowInstruction = false;
                ShowInstructionIcon = false;
                ShowTimer = false;
                ShowProgressBar = false;
                UserQuestion = message.Question;
            }
        }
        #endregion
    }
}
