/*
 * Battery command whose constant value 0x02 is bound to the EnterBootloaderState parameter; it
 * needs no constructor arguments.
 */
using System;

using Branelia.DiagnosticTool.HDQ.Attributes;

namespace Branelia.DiagnosticTool.HDQ.ToolCommands
{
    [HDQTool("battery")]
    public class SetBatteryBootloaderStateCommand : IToolCommand<Int16>
    {
        [HDQParameter("EnterBootloaderState")]
        public short Value => 0x02;
    }
}
