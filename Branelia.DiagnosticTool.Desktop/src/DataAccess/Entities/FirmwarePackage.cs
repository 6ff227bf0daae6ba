/*
 * Groups firmware lists by FirmwareType as a dictionary and answers whether updates exist, overall
 * or per type. An absent key and an empty list both count as no update.
 */
using Branelia.DiagnosticTool.Api.Interface;
using System.Collections.Generic;
using System.Linq;

namespace Branelia.DiagnosticTool.Desktop.DataAccess.Entities
{
    public class FirmwarePackage : Dictionary<FirmwareType, List<Firmware>>
    {
        public FirmwarePackage() : base()
        {
        }

        /// <summary>
        /// False for an empty package and for one whose lists are all empty.
        /// </summary>
        public bool HasUpdates => this.Any(x => x.Value.Any());

        /// <summary>
        /// ContainsKey is checked first, so a missing type yields false instead of a
        /// KeyNotFoundException.
        /// </summary>
        public bool HasEscUpdate => ContainsKey(FirmwareType.ESC) && this[FirmwareType.ESC].Any();

        public bool HasBatteryUpdate => ContainsKey(FirmwareType.Battery) && this[FirmwareType.Battery].Any();

        public bool HasBluetoothDongleUpdate => ContainsKey(FirmwareType.BluetoothDongle) && this[FirmwareType.BluetoothDongle].Any();

        public bool HasHandheldUpdate => ContainsKey(FirmwareType.Handheld) && this[FirmwareType.Handheld].Any();

        public bool HasHandheldUiUpdate => ContainsKey(FirmwareType.HandheldUI) && this[FirmwareType.HandheldUI].Any();
    }
}
