/*
 * Holds per-session state: the current user, global settings and connection flags.
 */
using Branelia.DiagnosticTool.Desktop.DataAccess.Entities;

namespace Branelia.DiagnosticTool.Desktop.DataAccess
{
    public class SessionData
    {
        /// <summary>
        /// Id treated as the default user; IsDefaultUserLoggedIn compares against it.
        /// </summary>
        public int DefaultUserId = 1;

        public SessionData()
        {
        }

        public User User { get; set; }
        public GlobalSettings GlobalSettings { get; set; }

        public bool ConnectionAvailable { get; set; }
        public bool IsHDQConnected { get; set; }
        public bool IsBluetoothConnected { get; set; }

        /// <summary>
        /// GlobalSettings must be set before this is read, or it throws a NullReferenceException.
        /// </summary>
        public bool IsDefaultUserLoggedIn { get => GlobalSettings.LastLoggedInUserId == DefaultUserId; }
    }
}
