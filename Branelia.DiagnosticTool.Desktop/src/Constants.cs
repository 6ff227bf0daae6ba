using Branelia.DiagnosticTool.Desktop.DataAccess.Enums;
using Branelia.DiagnosticTool.Desktop.DataAccess.Models;
using HDQToolNames = Branelia.DiagnosticTool.HDQ.ToolModels.ToolNames;

namespace Branelia.DiagnosticTool.Desktop
{
    /// <summary>
    /// Values the view models share. Tool names are the names RescueToolService sends in its
    /// presence and data messages.
    /// </summary>
    public static partial class Constants
    {
        public const string ToolName = HDQToolNames.RescueTool;

        /// <summary>
        /// The configuration station works as the fabrication engineer.
        /// </summary>
        public const string STATION_ROLE = nameof(UserType.fabricationengineer);

        // Resource keys of the pairing messages.
        public const string PasskeyInputValid = nameof(LocalizationKeys.Bluetooth_NoPassKeyFilled);
        public const string EnterPasskey = nameof(LocalizationKeys.Bluetooth_Pairing);
        public const string CouldNotPair = nameof(LocalizationKeys.Bluetooth_PairingFailed);

        public const string PairSuccess = "Paired";
        public const string ConnectionFailed = "Connection failed";
        public const string SystemPaired = "System paired and authorised";

        public static class ToolType
        {
            public const string InterconnectModuleToolTypeName = HDQToolNames.RescueTool;
            public const string HydraulicToolToolTypeName = ToolNames.HDQInterface;
        }
    }

    /// <summary>
    /// Presence names the main window follows: the battery, the HDQ interface (its loss ends both)
    /// and the rescue tool.
    /// </summary>
    public static class ToolNames
    {
        public const string HDQInterface = "HDQ interface (COM port)";
        public const string RescueToolPlugged = HDQToolNames.Battery;
        public const string RescueToolUnPlugged = HDQInterface;
        public const string IdCheck = HDQToolNames.RescueTool;
    }

    public static class DeviceNames
    {
        public const string RescueTool = HDQToolNames.RescueTool;
        public const string Battery = HDQToolNames.Battery;
        public const string None = ToolNames.HDQInterface;
    }

    public static class HCPToolConstants
    {
        public const string ToolName = HDQToolNames.RescueTool;
    }

    public static class HCLToolConstants
    {
        public const string ToolName = ToolNames.HDQInterface;
    }
}
