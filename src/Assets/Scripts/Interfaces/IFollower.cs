/*
 * Follower contract joining walking, targeting and claiming; tags 1 and 2 pick Follower or
 * SimpleFollower when deserializing.
 */
using ProtoBuf;

[ProtoContract (AsReferenceDefault = true)]
[ProtoInclude(1, typeof(Follower))]
[ProtoInclude(2, typeof(SimpleFollower))]
public interface IFollower : IWalkable, ITarget, IClaimable
{
    FollowerAnimation followerAnimation { get; }
}
