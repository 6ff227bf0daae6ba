/*
 * Protobuf value holder with six representations numbered 1 to 6; SkipConstructor lets
 * protobuf-net create it without running a constructor.
 */
using ProtoBuf;

namespace Branelia.DiagnosticTool.Bluetooth.Legacy
{
    [ProtoContract(SkipConstructor = true)]
    public class Variant
    {
        [ProtoMember(1)]
        public byte[] B { get; set; }
        [ProtoMember(2)]
        public uint U { get; set; }
        [ProtoMember(3)]
        public int I { get; set; }
        [ProtoMember(4)]
        public float F { get; set; }
        [ProtoMember(5)]
        public string Str { get; set; }
        [ProtoMember(6)]
        public byte[] Block { get; set; }
    }
}
