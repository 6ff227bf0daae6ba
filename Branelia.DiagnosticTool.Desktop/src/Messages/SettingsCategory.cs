/*
 * Settings categories: language or unit system.
 */
namespace Branelia.DiagnosticTool.Desktop.Messages {
    public enum SettingsCategory {
        Language,
        UnitSystem
    }
}
