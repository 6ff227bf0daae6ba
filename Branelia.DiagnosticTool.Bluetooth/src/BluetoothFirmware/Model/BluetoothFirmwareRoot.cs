/*
 * Pairs a list of Image records with an integer SplitStatus; Images stays null until something
 * assigns it.
 */
using System.Collections.Generic;

namespace Branelia.DiagnosticTool.Bluetooth.BluetoothFirmware.Model
{


    public class BluetoothFirmwareRoot
    {
        public List<Image> Images { get; set; }
        public int SplitStatus { get; set; }
    }

    

}
