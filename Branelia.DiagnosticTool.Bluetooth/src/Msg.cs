/*
 * Protobuf contract of the message exchanged with the device; the member numbers set the wire
 * layout, with 6 unused, and Cmd lists the command codes.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Branelia.DiagnosticTool.Bluetooth
{
    [ProtoContract(SkipConstructor = true)]
    public class Msg
    {
        [ProtoMember(1)]
        public uint Version { get; set; }

        [ProtoMember(2)]
        public Cmd Command { get; set; }

        [ProtoMember(3)]
        public uint Seqnum { get; set; }

        [ProtoMember(4)]
        public uint Errors { get; set; }

        [ProtoMember(5)]
        public uint Ts { get; set; }

        /// <summary>
        /// Initialised so callers can add items right after GetMessage.
        /// </summary>
        [ProtoMember(7)]
        public List<Data> Datas { get; set; } = new List<Data>();

        /// <summary>
        /// Several names share a value: Ok and Invalid are 0, Get and Header 1, Swap and Get_3 3,
        /// Add and Set_4 4, Sub and Set_5 5. A comparison with Cmd.Get is therefore also true for
        /// Header.
        /// </summary>
        [ProtoContract(SkipConstructor = true)]
        public enum Cmd
        {
            Ok = 0,
            Get = 1, // reads the value
            Set = 2,
            Swap = 3,
            Add = 4,
            Sub = 5,
            Invalid = 0x00,
            Header = 0x01,
            Get_3 = 0x03,
            Set_4 = 0x04,
            Set_5 = 0x05,
            Swap_6 = 0x06,
            Exe_7 = 0x07,
            Response = 0x11,
            GetResponse = 0x13,
            Boot = 0x21,
            Action = 0x31,
            Ble = 0x88,
            Response_ble = 0x91
        }

    }
}
