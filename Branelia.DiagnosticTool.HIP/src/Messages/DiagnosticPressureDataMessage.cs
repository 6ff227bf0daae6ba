/*
 * Bundles a list of PressureSnapShot items with an IsNewSession flag; both properties have public
 * setters, and the list is stored by reference, not copied.
 */
using System.Collections.Generic;
using Branelia.DiagnosticTool.HIP.HDQModels;

namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticPressureDataMessage
    {
        public DiagnosticPressureDataMessage(List<PressureSnapShot> pressureSnapShots, bool isNewSession)
        {
            PressureSnapShots = pressureSnapShots;
            IsNewSession = isNewSession;
        }

        public bool IsNewSession { get; set; }
        public List<PressureSnapShot> PressureSnapShots { get; set; }
    }
}
