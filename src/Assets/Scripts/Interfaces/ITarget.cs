/*
 * Anything a task can aim at, found by its center tile; ProtoInclude numbers identify each
 * concrete subtype in saved data, so existing numbers must never be changed or reused.
 */
using ProtoBuf;

[ProtoContract (AsReferenceDefault = true)]
[ProtoInclude(1, typeof(Tile))]
[ProtoInclude(4, typeof(City))]
[ProtoInclude(5, typeof(Farm))]
[ProtoInclude(6, typeof(Mine))]
[ProtoInclude(7, typeof(Ore))]
[ProtoInclude(8, typeof(Hut))]
[ProtoInclude(9, typeof(IWalkable))]
[ProtoInclude(10, typeof(CityMonument))]
[ProtoInclude(12, typeof(FishSchool))]
[ProtoInclude(13, typeof(BerryBush))]
public interface ITarget : IClaimable
{
    Tile centerTile { get; }
}
