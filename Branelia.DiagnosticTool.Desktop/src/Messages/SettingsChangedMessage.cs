/*
 * Carries the settings category that changed, set once in the constructor.
 */
namespace Branelia.DiagnosticTool.Desktop.Messages
{
    public class SettingsChangedMessage
    {
        public SettingsChangedMessage(SettingsCategory category)
        {
            Category = category;
        }

        public SettingsCategory Category { get; }
    }
}
