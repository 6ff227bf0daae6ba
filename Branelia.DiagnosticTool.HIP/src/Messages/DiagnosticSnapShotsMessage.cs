/*
 * Wraps a list of SnapShot items; the list is stored by reference, so later changes to it show
 * through SnapShots.
 */
using System.Collections.Generic;
using Branelia.DiagnosticTool.HIP.HDQModels;

namespace Branelia.DiagnosticTool.HIP.Messages
{
    public class DiagnosticSnapShotsMessage
    {
        public DiagnosticSnapShotsMessage(List<SnapShot> snapShots)
        {
            SnapShots = snapShots;
        }

        public List<SnapShot> SnapShots { get; set; }
    }
}
