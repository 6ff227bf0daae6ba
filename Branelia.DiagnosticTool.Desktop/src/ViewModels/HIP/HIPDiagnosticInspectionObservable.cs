/*
 * Presents one scripted HIP diagnostic step to the view. The Start command builds the diagnostic
 * runner once, clears every UI flag and launches it. The runner's progress then reaches this
 * object as messenger messages, filtered by a per-instance token. Each handler toggles panels for
 * timer, visual timer, progress bar, instruction, yes/no question, start/end value input and
 * pressure gauge, and the panels react to one another. For example, while the input panel is
 * shown, instructions and questions are folded into it. The outcome is reported through Passed
 * from the base class, followed by a DiagnosticFinishedMessage.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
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

namespace Branelia.DiagnosticTool.Desktop.ViewModels.HIP
{
    public class HIPDiagnosticInspectionObservable : HIPInspectionObservable
    {
        private const double TIMER_INTERVAL = 30;

        #region Properties
        /// <summary>
        /// Created once per instance and passed both to the builder and to every Register call, so
        /// only messages sent under this token reach this instance's handlers; other inspections on
        /// screen do not react.
        /// </summary>
        private Guid token = Guid.NewGuid();
        /// <summary>
        /// Stays null until the first Start; later Starts reuse the same runner instead of
        /// rebuilding it from Script.
        /// </summary>
        public HIPDiagnostic Diagnostic { get; set; }
        public string Script { get; set; }
        public ICommand CommandStart { get; set; }
        public ICommand CommandAbort { get; set; }
        public ICommand CommandUserQuestionSuccess { get; set; }
        public ICommand CommandUserQuestionFail { get; set; }

        #region Timer
        private bool showTimer;
        public bool ShowTimer
        {
            get => showTimer;
            set
            {
                showTimer = value;
                RaisePropertyChanged(nameof(ShowTimer));
            }
        }

        public bool showVisualTimer;
        public bool ShowVisualTimer
        {
            get => showVisualTimer;
            set
            {
                showVisualTimer = value;
                RaisePropertyChanged(nameof(ShowVisualTimer));
            }
        }

        private double time;
        public double Time
        {
            get => time;
            set
            {
                time = value;
                RaisePropertyChanged(nameof(Time));
                RaisePropertyChanged(nameof(TimeLeft));
            }
        }

        /// <summary>
        /// Derived, so it has no setter; the Time setter raises its notification. Example: TimeMax
        /// 30 and Time 12.5 give 17.5, and once Time passes TimeMax the result is clamped to 0.
        /// </summary>
        public double TimeLeft
        {
            get
            {
                return Math.Max(0, TimeMax - Time);
            }
        }

        private double timeMax;
        public double TimeMax
        {
            get => timeMax;
            set
            {
                timeMax = value;
                RaisePropertyChanged(nameof(TimeMax));
            }
        }

        private double visualTime;
        public double VisualTime
        {
            get => visualTime;
            set
            {
                visualTime = value;
                RaisePropertyChanged(nameof(VisualTime));
            }
        }

        #endregion

        #region Progress
        private bool showProgressBar;
        public bool ShowProgressBar
        {
            get => showProgressBar;
            set
            {
                showProgressBar = value;
                RaisePropertyChanged(nameof(ShowProgressBar));
            }
        }

        private double progress;
        public double Progress
        {
            get => progress;
            set
            {
                progress = value;
                RaisePropertyChanged(nameof(Progress));
            }
        }

        private double progressMax;
        public double ProgressMax
        {
            get => progressMax;
            set
            {
                progressMax = value;
                RaisePropertyChanged(nameof(ProgressMax));
            }
        }
        #endregion

        #region Instruction
        private bool showInstruction;
        public bool ShowInstruction
        {
            get => showInstruction;
            set
            {
                showInstruction = value;
                RaisePropertyChanged(nameof(ShowInstruction));
            }
        }

        private string instructions = string.Empty;
        public string Instruction
        {
            get => instructions;
            set
            {
                instructions = value;
                RaisePropertyChanged(nameof(Instruction));
            }
        }

        private bool showInstructionsIcon;
        public bool ShowInstructionIcon
        {
            get => showInstructionsIcon;
            set
            {
                showInstructionsIcon = value;
                RaisePropertyChanged(nameof(ShowInstructionIcon));
            }
        }

        private HandleStatus instructionIcon;
        public HandleStatus InstructionIcon
        {
            get => instructionIcon;
            set
            {
                instructionIcon = value;
                RaisePropertyChanged(nameof(InstructionIcon));
            }
        }
        #endregion

        #region User question
        private bool showQuestion;
        public bool ShowQuestion
        {
            get => showQuestion;
            set
            {
                showQuestion = value;
                RaisePropertyChanged(nameof(ShowQuestion));
            }
        }

        private string userQuestion = string.Empty;
        public string UserQuestion
        {
            get => userQuestion;
            set
            {
                userQuestion = value;
                RaisePropertyChanged(nameof(UserQuestion));
            }
        }
        #endregion

        #region User Input

        /// <summary>
        /// Both setters also notify InputResult because it is computed from the pair.
        /// </summary>
        private int? inputStartValue;
        public int? InputStartValue
        {
            get => inputStartValue;
            set
            {
                inputStartValue = value;
                RaisePropertyChanged(nameof(InputStartValue));
                RaisePropertyChanged(nameof(InputResult));
            }
        }

        private int? inputEndValue;
        public int? InputEndValue
        {
            get => inputEndValue;
            set
            {
                inputEndValue = value;
                RaisePropertyChanged(nameof(InputEndValue));
                RaisePropertyChanged(nameof(InputResult));
            }
        }

        /// <summary>
        /// Reports how far the end value deviates from the start value, as a percentage rounded to
        /// two decimals. Example: start 200, end 150 gives 150/200*100 = 75, and |100 - 75| = 25,
        /// so "25%". Start 200, end 250 also gives "25%", because the sign is dropped. Either value
        /// missing gives null. A start of 0 does not throw, since the division is done in double,
        /// but it gives a non-finite percentage.
        /// </summary>
        public string InputResult
        {
            get
            {
                if (InputStartValue.HasValue && InputEndValue.HasValue)
                {
                    double percentage = ((double)InputEndValue.Value / (double)InputStartValue.Value) * 100;
                    var difference = Math.Round(Math.Abs(100.0 - percentage), 2);
                    return $"{difference}%";
                }

                return null;
            }
        }

        private bool showInput;
        public bool ShowInput
        {
            get => showInput;
            set
            {
                showInput = value;
                RaisePropertyChanged(nameof(ShowInput));
            }
        }

        private bool showEndValueInput;
        public bool ShowEndValueInput
        {
            get => showEndValueInput;
            set
            {
                showEndValueInput = value;
                RaisePropertyChanged(nameof(ShowEndValueInput));
            }
        }

        private string errorText;
        public string ErrorText
        {
            get => errorText;
            set
            {
                errorText = value;
                RaisePropertyChanged(nameof(ErrorText));
                RaisePropertyChanged(nameof(ShowError));
            }
        }

        /// <summary>
        /// Derived from ErrorText; the ErrorText setter raises this notification, so null or empty
        /// text hides the error.
        /// </summary>
        public bool ShowError => !string.IsNullOrEmpty(ErrorText);

        private bool showInputQuestion;
        public bool ShowInputQuestion
        {
            get => showInputQuestion;
            set
            {
                showInputQuestion = value;
                RaisePropertyChanged(nameof(ShowInputQuestion));
            }
        }
        #endregion

        #region Pressure Gauge
        private bool showPressureGauge;
        public bool ShowPressureGauge
        {
            get => showPressureGauge;
            set
            {
                showPressureGauge = value;
                RaisePropertyChanged(nameof(ShowPressureGauge));
            }
        }

        /// <summary>
        /// Resolved from the IoC container in the constructor; the gauge bounds and every pressure
        /// update depend on it.
        /// </summary>
        private readonly UnitService unitService;

        /// <summary>
        /// Lower gauge bound, obtained by converting 0 through the gauge conversion; it is
        /// recomputed on every read, so it follows the converter's current unit.
        /// </summary>
        public int PressureSensorMin
        {
            get
            {
                return unitService.ConvertPressureFromBarForGauge(0);
            }
        }

        /// <summary>
        /// Upper gauge bound, obtained by passing 720 to the same gauge conversion. These bounds
        /// raise no notifications of their own, so a view bound to them does not refresh when the
        /// unit changes.
        /// </summary>
        public int PressureSensorMax
        {

            get
            {
                return unitService.ConvertPressureFromBarForGauge(720);
            }
        }

        private double pressureSensor;
        public double PressureSensor
        {
            get => pressureSensor;
            set
            {
                pressureSensor = value;
                RaisePropertyChanged(nameof(PressureSensor));
            }
        }

        private string pressureSensorString = "";
        public string PressureSensorString
        {
            get => pressureSensorString;
            set
            {
                pressureSensorString = value;
                RaisePropertyChanged(nameof(PressureSensorString));
            }
        }


        #endregion

        #region ReadingBoltPressure
        private bool showReadingPressure;
        public bool ShowReadingPressure
        {
            get => showReadingPressure;
            set
            {
                showReadingPressure = value;
                RaisePropertyChanged(nameof(ShowReadingPressure));
            }
        }

        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Resolves the unit service first because the pressure handlers use it. It wires the four
        /// commands and subscribes each message type under this instance's token.
        /// </summary>
        public HIPDiagnosticInspectionObservable()
        {
            this.unitService = SimpleIoc.Default.GetInstance<UnitService>();

            CommandStart = new RelayCommand(this.Start);
            CommandAbort = new RelayCommand(this.Abort);

            CommandUserQuestionSuccess = new RelayCommand(() =>
            {
                UserQuestionAnswered(true);
            });

            CommandUserQuestionFail = new RelayCommand(() =>
            {
                UserQuestionAnswered(false);
            });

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
        #endregion

        #region Commands
        /// <summary>
        /// Builds the runner on first use from Script, the token and the main view model's
        /// configuration. Props are reset before DiagnosticStartedMessage is sent and before
        /// Diagnostic.Start, so anything the script sends at once lands on cleared state. The
        /// visual timer, pressure gauge, ShowEndValueInput and UserQuestion are not reset here.
        /// </summary>
        private void Start()
        {
            if (Diagnostic == null)
            {
                HIPDiagnosticBuilder hipDiagnosticBuilder = SimpleIoc.Default.GetInstance<HIPDiagnosticBuilder>();
                HIPMainViewModel hipMainViewModel = SimpleIoc.Default.GetInstance<HIPMainViewModel>();

                Diagnostic = hipDiagnosticBuilder.Build(
                  Script,
                  token,
                  hipMainViewModel.Configuration.OpenTime,
                  hipMainViewModel.Configuration.CloseTime,
                    hipMainViewModel.Configuration.ArticleType,
                     hipMainViewModel.Configuration.HasPressureSensor);
            }

            ResetProps();
            MessengerInstance.Send(new DiagnosticStartedMessage(this));
            Diagnostic.Start();
        }

        /// <summary>
        /// Returns the timer, progress, instruction, question and input panels to hidden, with
        /// zeroed or empty values. Clearing both input values also raises InputResult twice, and it
        /// ends as null.
        /// </summary>
        private void ResetProps()
        {
            //Timer
            ShowTimer = false;
            Time = 0;
            TimeMax = 0;

            //Progress
            Progress = 0;
            ProgressMax = 0;

            //Instruction
            ShowInstruction = false;
            Instruction = string.Empty;
            ShowInstructionIcon = false;
            InstructionIcon = HandleStatus.None;

            ShowProgressBar = false;
            ShowQuestion = false;
            ShowInput = false;

            //UI
            InputEndValue = null;
            InputStartValue = null;
            ErrorText = null;
            ShowInputQuestion = false;
        }

        /// <summary>
        /// Diagnostic is only set by Start, so aborting before the first start has no script to
        /// stop and only fails the inspection.
        /// </summary>
        private void Abort()
        {
            // Setting Passed broadcasts QuestionAnsweredMessage before the runner is stopped and
            // before DiagnosticFinishedMessage is sent.
            Passed = false;
            Diagnostic?.Stop();
            Finish();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Used by both Abort and the script's pass/fail result; it carries no outcome itself,
        /// since that is already in Passed.
        /// </summary>
        private void Finish()
        {
            MessengerInstance.Send(new DiagnosticFinishedMessage());
        }
        #endregion

        #region Messages
        /// <summary>
        /// Hides every panel that could have asked the question, then hands the answer to the
        /// runner. It relies on Start having built Diagnostic, because the call has no null check.
        /// </summary>
        private void UserQuestionAnswered(bool answer)
        {
            ShowQuestion = false;
            ShowInput = false;
            ShowInputQuestion = false;
            Diagnostic.AnswerQuestion(answer);
        }

        private void SetErrorMessage(DiagnosticSetErrorMessage message)
        {
            // Looks up a localized resource whose key is the error enum's name. The result is cast
            // to string, and the ErrorText setter then updates ShowError.
            ErrorText = (string)GlobalizedApplication.Instance.GetResource(message.Error.ToString());
        }

        /// <summary>
        /// Switches to input mode by hiding timer and instruction. A null message hides the
        /// end-value field rather than throwing. While ShowInput is true, later instruction and
        /// question messages are routed into the input panel.
        /// </summary>
        private void ShowUserInputMessageReceived(DiagnosticShowUserInputMessage message)
        {
            ShowInput = true;
            ShowTimer = false;
            ShowInstruction = false;

            ShowEndValueInput = message?.ShowEndValueInput ?? false;
        }

        private void StartTimerMessageReceived(DiagnosticStartTimerMessage message)
        {
            // The message carries milliseconds; for example, Max 30000 becomes a TimeMax of 30
            // seconds. TimeMax is set before Time because only the Time setter raises TimeLeft, so
            // the countdown refreshes with the new maximum.
            TimeMax = message.Max / 1000d;
            ShowTimer = true;
            Time = 0;
        }

        private void StopTimerMessageReceived(DiagnosticStopTimerMessage message)
        {
            Time = 0;
            ShowTimer = false;
        }

        private void SetTime(DiagnosticSetTimeMessage message)
        {
            if (message != null)
            {
                // Converts milliseconds to seconds; for example, 12500 becomes 12.5, and the
                // setter also refreshes TimeLeft.
                Time = message.Time / 1000d;
            }
        }

        private void HideTimerMessageReceived(DiagnosticHideTimerMessage message)
        {
            ShowTimer = false;
        }

        private void StartVisualTimerMessageReceived(DiagnosticStartVisualTimerMessage message)
        {
            // The visual timer shares TimeMax with the normal timer, so starting one changes the
            // other's maximum. Setting VisualTime does not raise TimeLeft.
            TimeMax = message.Max / 1000d;
            ShowVisualTimer = true;
            VisualTime = 0;
        }

        private void StopVisualTimerMessageReceived(DiagnosticStopVisualTimerMessage message)
        {
            VisualTime = 0;
            ShowVisualTimer = false;
        }

        private void SetVisualTime(DiagnosticSetVisualTimerMessage message)
        {
            if (message != null)
            {
                // Milliseconds to seconds, as in SetTime, but only VisualTime is notified.
                VisualTime = message.Time / 1000d;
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
                // Converts the bar reading to the display unit, passes it through LimitDouble with
                // the gauge bounds, and rounds it to a whole number. The text label reuses the
                // rounded value followed by the unit's PressureType.
                double convertedPressure = unitService.ConvertPressureFromBar(message.Pressure);

                PressureSensor = Math.Round(convertedPressure.LimitDouble(PressureSensorMin, PressureSensorMax));
                PressureSensorString = $"{PressureSensor} {unitService.PressureType}";
            }

        }

        private void HidePressureGaugeMessageReceived(DiagnosticHidePressureGauge message)
        {
            // Besides hiding the gauge, it zeroes the reading and label so that a later show
            // starts from 0 rather than the last value.
            ShowPressureGauge = false;
            PressureSensor = 0;
            PressureSensorString = "";
        }

        private void StartProgressMessageReceived(DiagnosticStartProgressMessage message)
        {
            // Unlike the timers, the progress maximum and values are used as sent, with no
            // millisecond conversion.
            ProgressMax = message.Max;
            ShowProgressBar = true;
            Progress = 0;
        }

        private void UpdateProgressMessageReceived(DiagnosticUpdateProgressMessage message)
        {
            Progress = message.Progress;
        }

        private void HideProgressMessageReceived(DiagnosticHideProgressMessage message) => ShowProgressBar = false;

        /// <summary>
        /// Reads the backing field showInput. While the input panel is up, only the text changes
        /// and no panel is toggled. Otherwise the instruction panel replaces any open question.
        /// </summary>
        private void SetInstructionMessageReceived(DiagnosticSetInstructionMessage message)
        {
            if (!showInput)
            {
                ShowInstruction = true;
                ShowQuestion = false;
            }

            Instruction = message.Instruction;
        }

        private void SetInstructionIconMessageReceived(DiagnosticSetInstructionIconMessage message)
        {
            // The icon is shown only for a status other than None, so sending None hides it.
            ShowInstructionIcon = message.HandleStatus != HandleStatus.None;
            InstructionIcon = message.HandleStatus;
        }

        private void PassOrFailMessageReceived(DiagnosticPassOrFailMessage message)
        {
            // The Passed setter broadcasts QuestionAnsweredMessage before Finish sends
            // DiagnosticFinishedMessage.
            Passed = message.Passed;

            Finish();
        }

        private void SetUserQuestionMessageReceived(DiagnosticSetUserQuestionMessage message)
        {
            // In input mode, the question text goes into Instruction and is shown alongside the
            // inputs. Otherwise it becomes a standalone yes/no question that hides instruction,
            // icon, timer and progress bar. Either way the answer arrives through the two question
            // commands.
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
