/*
 * Serialized by reference; protobuf-net subtype tags 1 and 2 pick ITarget or MultiClaimable when
 * reading.
 */
using ProtoBuf;

[ProtoContract (AsReferenceDefault = true)]
[ProtoInclude(1, typeof(ITarget))]
[ProtoInclude(2, typeof(MultiClaimable))]
public interface IClaimable
{
	bool isClaimed { get; set; }
}
