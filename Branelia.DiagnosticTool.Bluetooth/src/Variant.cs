/// <summary>
/// Holds exactly one value, chosen from an int, a uint, a float, a double, a string or a byte
/// array, in one protobuf-net discriminated union tagged by the field number 1 to 6. Each setter
/// replaces the whole union, so setting one property drops whichever value was set before. Each
/// getter returns the stored value only when the tag matches its own field, otherwise a default.
/// The ShouldSerialize methods make protobuf-net write only the active field, and each Reset method
/// clears the union only when its own field is the active one.
/// </summary>
[global::ProtoBuf.ProtoContractAttribute()]
public class Variant : global::ProtoBuf.IExtensible
{
  private ProtoBuf.IExtension __pbn__extensionData;
  /// <summary>
  /// Numbers are stored inline in 64 bits, strings and byte arrays in its Object slot.
  /// </summary>
  private ProtoBuf.DiscriminatedUnion64Object __pbn__value;
  public Variant() {}

[global::ProtoBuf.ProtoMemberAttribute(1, Name=@"i")]
  public int I
  {
    get { return __pbn__value.Is(1) ? __pbn__value.Int32 : default(int); }
    set { __pbn__value = new ProtoBuf.DiscriminatedUnion64Object(1, value); }
  }
  public bool ShouldSerializeI() => __pbn__value.Is(1);
  public void ResetI() => ProtoBuf.DiscriminatedUnion64Object.Reset(ref __pbn__value, 1);

[global::ProtoBuf.ProtoMemberAttribute(2, Name=@"u")]
  public uint U
  {
    get { return __pbn__value.Is(2) ? __pbn__value.UInt32 : default(uint); }
    set { __pbn__value = new ProtoBuf.DiscriminatedUnion64Object(2, value); }
  }
  public bool ShouldSerializeU() => __pbn__value.Is(2);
  public void ResetU() => ProtoBuf.DiscriminatedUnion64Object.Reset(ref __pbn__value, 2);

[global::ProtoBuf.ProtoMemberAttribute(3, Name=@"flt")]
  public float Flt
  {
    get { return __pbn__value.Is(3) ? __pbn__value.Single : default(float); }
    set { __pbn__value = new ProtoBuf.DiscriminatedUnion64Object(3, value); }
  }
  public bool ShouldSerializeFlt() => __pbn__value.Is(3);
  public void ResetFlt() => ProtoBuf.DiscriminatedUnion64Object.Reset(ref __pbn__value, 3);

[global::ProtoBuf.ProtoMemberAttribute(4, Name=@"dbl")]
  public double Dbl
  {
    get { return __pbn__value.Is(4) ? __pbn__value.Double : default(double); }
    set { __pbn__value = new ProtoBuf.DiscriminatedUnion64Object(4, value); }
  }
  public bool ShouldSerializeDbl() => __pbn__value.Is(4);
  public void ResetDbl() => ProtoBuf.DiscriminatedUnion64Object.Reset(ref __pbn__value, 4);

/// <summary>
/// DefaultValue("") matches the getter's fallback for an unset Str.
/// </summary>
[global::ProtoBuf.ProtoMemberAttribute(5, Name=@"str"), global::System.ComponentModel.DefaultValue("")]
  public string Str
  {
    get { return __pbn__value.Is(5) ? (string)__pbn__value.Object : "";}
    set { __pbn__value = new ProtoBuf.DiscriminatedUnion64Object(5, value); }
  }
  public bool ShouldSerializeStr() => __pbn__value.Is(5);
  public void ResetStr() => ProtoBuf.DiscriminatedUnion64Object.Reset(ref __pbn__value, 5);

[global::ProtoBuf.ProtoMemberAttribute(6, Name=@"b")]
  public byte[] B
  {
    // B returns null when another field, or none, is active.
    get { return __pbn__value.Is(6) ? (byte[]) __pbn__value.Object : default(byte[]); }
    set { __pbn__value = new ProtoBuf.DiscriminatedUnion64Object(6,value); }
  }
  public bool ShouldSerializeB() => __pbn__value.Is(6);
  public void ResetB() => ProtoBuf.DiscriminatedUnion64Object.Reset(ref __pbn__value, 6);

  /// <summary>
  /// Unknown fields are kept here; the store is created only when createIfMissing is true.
  /// </summary>
  ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
