/*
 * Movable target with an island, a scene object and an animation.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract (AsReferenceDefault = true)]
[ProtoInclude(1, typeof(Animal))]
[ProtoInclude(9, typeof(IFollower))]
public interface IWalkable : ITarget
{
	/// <summary>
	/// Redeclared with new to add a setter, because ITarget exposes only a getter.
	/// </summary>
	new Tile centerTile { get; set; }
	Island island { get; }
	GameObject gameObject { get; }
	AnimationBase animation { get; }
}
