namespace Branelia.DiagnosticTool.Desktop.Messages
{
    /// <summary>
    /// Sent after a user logged in or out; HandleNavigation moves the main window to the battery page.
    /// </summary>
    public class LoginMessage
    {
        public bool HandleNavigation { get; set; }
    }
}
